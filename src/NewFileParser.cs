/*
 * Reads a binary event log made of fixed-size blocks and turns its event records into display
 * records. ParseBlockHeader checks a header's constant, reads the block size and time stamp, and
 * finds where the event-data partition sits inside a block. Both extraction methods use that
 * offset and size to gather each block's event bytes into one list, so the header must be parsed
 * first. After SetEventData stores the gathered bytes, GetEventIndices finds the event start
 * markers and ParseEventRecord decodes the record at each one. GetDetails builds the payload text
 * by record type, and parameter lists are walked row by row through GetAdditionalParameters.
 */
namespace Event_File_Reader_9_2
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using static Event_File_Reader_9_2.NewFileConstants;

    /// <summary>
    /// This class contains methods to parse files in the file format dating from around release 9.2.
    /// </summary>
    public class NewFileParser : FileParser
    {
        #region Properties

        /// <summary>
        /// Gets or sets the file format ID.
        /// </summary>
        private uint FileFormatId { get; set; }

        /// <summary>
        /// Gets or sets the size of block.
        /// </summary>
        public uint SizeOfBlock { get; set; }

        /// <summary>
        /// Block count derived in ParseBlockHeader from NewFileConstants.BytesInFile and
        /// SizeOfBlock; ExtractEventBytes reads this many blocks.
        /// </summary>
        private uint NumberOfBlocksInFile { get; set; }

        /// <summary>
        /// Raw header value read in ParseBlockHeader; it is stored as read, with no conversion.
        /// </summary>
        public uint TimeStampMsFromMidnight { get; set; }
        /// <summary>
        /// Byte offset of the event-data partition inside each block, set by
        /// ParsePartitionInformation; zero on a fresh instance until a header has been parsed.
        /// </summary>
        private int OffsetOfEventData { get; set; }
        /// <summary>
        /// Length in bytes of the event-data partition in each block, set together with
        /// OffsetOfEventData.
        /// </summary>
        private int EventDataSizeInBytes { get; set; }

        /// <summary>
        /// Concatenated event bytes from all blocks; GetEventIndices and ParseEventRecord both read
        /// from it, so SetEventData must be called before either.
        /// </summary>
        private byte[] EventData { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Does no setup; all parsing state is filled in by ParseBlockHeader and SetEventData.
        /// </summary>
        public NewFileParser() { }

        /// <summary>
        /// This method parses the event file header.
        /// If the block constant is not present, this is not a valid file.
        /// </summary>
        /// <param name="headerBytes"></param>
        public bool ParseBlockHeader(byte[] headerBytes)
        {

            // The constant check runs before anything else is read, so a buffer from some other
            // format is rejected without touching the other header fields.
            bool validFile = CheckBlockConstId(headerBytes.SubArray(ConstIdStartIndex, ConstIdNumBytes));
            if (!validFile)
            {
                return false;
            }


            // BitConverter reads in machine byte order, so the header fields are taken as
            // little-endian on the usual platforms.
            FileFormatId = BitConverter.ToUInt32(headerBytes, FileFormatStartIndex);
            SizeOfBlock = BitConverter.ToUInt32(headerBytes, BlockSizeStartIndex);

            // A zero block size would make the division below throw DivideByZeroException, so it
            // is rejected as an invalid file.
            if (SizeOfBlock == 0)
            {
                return false;
            }

            // Integer division drops any remainder: with 1000 bytes and 300-byte blocks this gives
            // 3, and the last 100 bytes are not counted as a block.
            NumberOfBlocksInFile = NewFileConstants.BytesInFile / SizeOfBlock;
            TimeStampMsFromMidnight = BitConverter.ToUInt32(headerBytes, TimeStampStartIndex);

            // This sets OffsetOfEventData and EventDataSizeInBytes. If no partition entry has the
            // event-data type, both keep their previous values.
            ParsePartitionInformation(headerBytes.SubArray(PartitionInformationStartIndex, PartitionInformationNumBytes));

            return true;
            
        }

        internal void SetEventData(byte[] eventData)
        {
            EventData = eventData;
        }

         
        internal List<int> GetEventIndices()
        {
            // Looks for the byte pattern of the event start constant, in machine byte order, and
            // returns every position where the pattern occurs in EventData.
            return EventData.FindSubarray(BitConverter.GetBytes(EventFile.EventHeader.EventStartConstId));
        }

        /// <summary>
        /// Parses an individual event record.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        internal EventRecord ParseEventRecord(int startIndex)
        {
            EventRecord record = new EventRecord();


            // Each record stores its own total length as a 16-bit value inside its header, so
            // records can differ in size and are cut out one at a time from their start index.
            ushort sizeBytes = BitConverter.ToUInt16(EventData, startIndex + EventFile.EventHeader.EventRecordSizeOffset);

            byte[] recordBytes = EventData.SubArray(startIndex, sizeBytes);

            // The descriptor byte is widened to a char and then cast to LogRecordFormats, so a
            // byte with no matching enum member still gives a value and falls through to the
            // default branches.
            char recordType = (char)recordBytes[EventFile.EventHeader.DescriptorByteOffset];
            LogRecordFormats recordTypeEnum = (LogRecordFormats)recordType;


            // The 64-bit count is multiplied by 16 and divided by 600000; for a raw count of
            // 600000 this gives 16, and TimeMsFromMidnight below becomes 16 / 16 = 1.
            double rawTimestamp = BitConverter.ToUInt64(recordBytes, EventFile.EventHeader.TimeStampOffset) * 16UL / 600000d;

            // The fraction is dropped by the uint cast before conversion, so the text time and
            // TimeMsFromMidnight can differ in their sub-unit part.
            string timestampString = DateTimeConversion.ConvertTime((uint)(rawTimestamp), true, false);



            // Everything after the fixed record header is treated as payload and passed on to
            // GetDetails.
            int detailsStart = EventFile.EventHeader.EventParametersOffset;

            record.Details = GetDetails(recordType, recordBytes.SubArray(detailsStart, recordBytes.Length - detailsStart));
            // Continuation records get a fixed label here; every other descriptor is named by
            // EventParser.DecodeEventType.
            if (recordTypeEnum == LogRecordFormats.ContinuationRecord)
            {
                record.EventType = "Continuation record";
            }
            else
            {
                record.EventType = EventParser.DecodeEventType(recordType);
            }


            // Digital pulse, IRIG, transceiver GPS pulse and digital input status records are
            // marked as timed by the transceiver, startup records have no time source, and every
            // other type is marked as timed by the logger.
            if (recordTypeEnum == LogRecordFormats.PulseIRecord || recordTypeEnum == LogRecordFormats.PulseORecord ||
                recordTypeEnum == LogRecordFormats.IrigRecord ||
                recordTypeEnum == LogRecordFormats.GpsOnePpsRecordTransceiver ||
                recordTypeEnum == LogRecordFormats.DinStatusRecord)
            {
                record.TimeSource = "Transceiver";
            }
            else if (recordTypeEnum == LogRecordFormats.StartupRecord)
            {
                record.TimeSource = "None";
            }
            else
            {
                record.TimeSource = "Logger";
            }

            record.TimeStamp = timestampString;
            record.TimeMsFromMidnight = rawTimestamp / 16d;
            record.EventTypeLogRecord = recordTypeEnum;
            return record;
        }

        /// <summary>
        /// This method extracts the event bytes from all file bytes.
        /// </summary>
        /// <param name="fileBytes"></param>
        /// <param name="blockStarts"></param>
        /// <returns></returns>
        internal List<byte> ExtractEventsFromAllFileBytes(byte[] fileBytes, List<int> blockStarts)
        {
            // The capacity only reserves space up front; the list still grows if the blocks hold
            // more bytes.
            var eventBytes = new List<byte>(1000000);
            for (int i = 0; i < blockStarts.Count; i++)
            {
                // Each slice starts at the same partition offset inside its block. For a block
                // starting at 8192 with offset 512 and size 3000, bytes 8704 to 11703 are copied.
                eventBytes.AddRange(fileBytes.SubArray(blockStarts[i] + OffsetOfEventData, EventDataSizeInBytes));
            }

            return eventBytes;
        }
        
        public List<byte> ExtractEventBytes(FileStream fs, BinaryReader br)
        {
            // The first block starts at the beginning of the stream, so the event partition of
            // block 0 is found by an absolute seek. br must read from this same fs for the seeks
            // to take effect.
            fs.Seek(OffsetOfEventData, SeekOrigin.Begin);
            List<byte> eventBytes = new List<byte>(16777216);
            eventBytes.AddRange(br.ReadBytes(EventDataSizeInBytes));

            // The loop starts at 1 because block 0 was read above. When NumberOfBlocksInFile is 0
            // or 1, no further block is read.
            for (ulong i = 1; i < NumberOfBlocksInFile; i++)
            {
                // After a read the stream sits at offset + size within the current block, so
                // skipping block size - size lands on the same offset in the next block. With
                // 4096-byte blocks, offset 512 and size 3000, the read ends at 3512 and the skip
                // of 1096 moves to 4608.
                fs.Seek(SizeOfBlock - EventDataSizeInBytes, SeekOrigin.Current);
                // ReadBytes returns fewer bytes near the end of the stream, so a short file gives
                // a shorter list rather than an exception.
                eventBytes.AddRange(br.ReadBytes(EventDataSizeInBytes));
            }

            return eventBytes;
        }

        /// <summary>
        /// This method parses the partition information, containing:
        /// 0.) The partition type (log or EEG)
        /// 1.) The byte offset of the beginning of the partition data.
        /// 2.) The length of the partition in bytes.
        /// </summary>
        /// <param name="partitionInformation"></param>
        public void ParsePartitionInformation(byte[] partitionInformation)
        {
            // The bytes are viewed as 32-bit words in machine byte order, so the input length must
            // be a multiple of four. Otherwise BlockCopy throws, because the destination holds
            // fewer bytes than the source.
            uint[] partitionInfo = new uint[partitionInformation.Length/4];
            Buffer.BlockCopy(partitionInformation, 0, partitionInfo, 0, partitionInformation.Length);

            // Each entry takes SizeOfDataStructureAsUInt32 words, and the type, start and size
            // fields are read at fixed positions within it. If several entries have the event-data
            // type, the last one wins.
            for (int i = 0; i < partitionInfo.Length; i += SizeOfDataStructureAsUInt32)
            {
                if (partitionInfo[i + DataStruct.DataTypeIndex] == (uint)DataType.EventData)
                {
                    OffsetOfEventData= (int)partitionInfo[i + DataStruct.PartitionStart];
                    EventDataSizeInBytes = (int)partitionInfo[i + DataStruct.PartitionSize];
                }
            }
        }

        /// <summary>
        /// This method checks the presence of the block constant ID, ensuring that this is a valid file.
        /// </summary>
        /// <param name="constIdInBytes"></param>
        /// <returns></returns>
        public bool CheckBlockConstId(byte[] constIdInBytes)
        {
           // ToInt64 needs at least eight bytes from index 0 and throws on a shorter array.
           long fileFormatIdConst = BitConverter.ToInt64(constIdInBytes, 0);
            return ConstId == fileFormatIdConst;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This method takes the bytes containing details for an event and returns them as a string..
        /// </summary>
        /// <param name="type"></param>
        /// <param name="details"></param>
        /// <returns></returns>
        private string GetDetails(char type, byte[] details)
        {
            // Any exception during decoding returns an empty string, so a payload too short for
            // its fields shows blank details instead of stopping the whole parse.
            try {
                switch ((LogRecordFormats)type) {
                    case LogRecordFormats.ErrorRecord:
                        // The first 16-bit word is the fault number. Known fault types map to
                        // fixed texts, and any other number is shown as a number.
                        ushort errnum = BitConverter.ToUInt16(details, 0);
                        switch (errnum) {
                            case (ushort)RecordingFaultTypes.FaultDmaStalled:
                                return "Dropped block (type 0)";
                            case (ushort)RecordingFaultTypes.FaultSdCardTooSlow:
                                return "Dropped block (type 1)";
                            case (ushort)RecordingFaultTypes.FaultDmaMisaligned:
                                return "Dropped block (type 2)";
                            case (ushort)RecordingFaultTypes.FaultMotStalled:
                                return "Motion sensor restart";
                            default:
                                return "Error number: " + Convert.ToString(errnum);
                        }

                    case LogRecordFormats.AliveRecord:
                        return "";
                    case LogRecordFormats.StimulusRecord:
                        ushort phase_width = BitConverter.ToUInt16(details, EventFile.StimulusEventParameters.PhaseWidthOffset);
                        ushort pulse_period = BitConverter.ToUInt16(details, EventFile.StimulusEventParameters.PulsePeriodOffset);
                        ushort amplitude1 = BitConverter.ToUInt16(details, EventFile.StimulusEventParameters.AmpAOffset);
                        ushort amplitude2 = BitConverter.ToUInt16(details, EventFile.StimulusEventParameters.AmpBOffset);
                        byte stim_info = details[EventFile.StimulusEventParameters.MuxByteOffset];
                        // The mux byte holds two 4-bit electrode numbers. For 0x52, electrode1 is
                        // 2 and electrode2 is 5.
                        int electrode1 = stim_info & 0x0F;          // 0x0F: Mask for bits 0-3:
                        int electrode2 = (stim_info >> 4) & 0x0F;   // 0x0F: Mask for bits 4-7:
                        byte pulsecount = details[EventFile.StimulusEventParameters.PulseCountOffset];

                        return "Stimulus:{Electrode1 = "
                            + electrode1.ToString()
                            + "; Electrode2 = "
                            + electrode2.ToString()
                            + ", Phase Width = "
                            + phase_width.ToString()
                            + "us; Pulse Period = "
                            + pulse_period.ToString()
                            + "us; Amplitude1 = "
                            + amplitude1.ToString()
                            + "uA; Amplitude2 = "
                            + amplitude2.ToString()
                            + "uA; Pulse Count = "
                            + pulsecount.ToString()
                            + "}";

                    case LogRecordFormats.CommentRecord:
                        return Encoding.UTF8.GetString(details, 0, details.Length);
                    case LogRecordFormats.ContinuationRecord:
                        return Encoding.UTF8.GetString(details, 0, details.Length);
                    case LogRecordFormats.FastResetRecord:
                        return "";
                    // The text is built in a fixed order: the threshold parameter, the file index,
                    // the channel count, and then the trailing parameter rows.
                    case LogRecordFormats.NewFileRecord:
                        string newFileString = "";
                        uint threshold = BitConverter.ToUInt32(details, EventFile.NewFile.DateOffset);
                        newFileString += GetParamDisplay((char)RecordZone.lzLogger, (char)LoggerRecordZoneIndices.lziFileThreshold, threshold, "; ");
                        // The file index is zero-padded to three digits, so 7 is shown as "007".
                        newFileString += "File index = " + BitConverter.ToUInt16(details, EventFile.NewFile.FileNumberOffset).ToString().PadLeft(3, '0') + "; ";
                        // This also stores the channel count on the parser, so decoding a new-file
                        // record changes NumberOfChannels for later use.
                        NumberOfChannels = BitConverter.ToUInt16(details, EventFile.NewFile.NumberOfChannelsOffset);
                        newFileString += "Number of channels = " + NumberOfChannels + "; ";
                        newFileString += GetAdditionalParameters(EventFile.NewFile.ParametersOffset, details);
                        return newFileString;

                    case LogRecordFormats.LedRecord:
                        // Any nonzero first word counts as on; only zero counts as off.
                        if (BitConverter.ToUInt16(details, 0) != 0) {
                            return "First LED on";
                        }

                        return "First LED off";

                    case LogRecordFormats.IrLedRecord:
                        if (BitConverter.ToUInt16(details, 0) != 0) {
                            return "Second LED on";
                        }

                        return "Second LED off";

                    case LogRecordFormats.TextRecord:
                        return Encoding.UTF8.GetString(details, 0, details.Length);

                    case LogRecordFormats.PulseIRecord:
                        byte pin_num = details[0];

                        EdgeTypes edge_type = (EdgeTypes)details[1];
                        string edge_display = "";
                        if (edge_type == EdgeTypes.RisingEdge) {
                            edge_display = "rising";
                        }
                        else if (edge_type == EdgeTypes.FallingEdge) {
                            edge_display = "falling";
                        }

                        // The input pin is shown one-based, so byte 0 is shown as pin 1.
                        return "Digital in " + edge_display + " edge on pin number " + Convert.ToString(pin_num + 1);
                        

                    case LogRecordFormats.PulseORecord:
                        // This reuses pin_num and edge_display declared in the input-pulse case,
                        // because switch sections share one scope.
                        pin_num = details[0];

                        EdgeTypes edge_type_out = (EdgeTypes)details[1];
                        edge_display = "";
                        if (edge_type_out == EdgeTypes.RisingEdge) {
                            edge_display = "rising";
                        }
                        else if (edge_type_out == EdgeTypes.FallingEdge) {
                            edge_display = "falling";
                        }
                        else if (edge_type_out == EdgeTypes.TrainFirstEdge) {
                            // A pulse-train start returns its own text at once, so no pin number
                            // is shown.
                            return ("Digital out pulse train start");
                        }

                        // Unlike digital input records, the output pin number is shown as stored,
                        // not one-based.
                        return "Digital out " + edge_display + " edge on pin " + pin_num.ToString();
                        

                    case LogRecordFormats.IrigRecord:
                        return ("IRIG-J2 timecode start.");

                    case LogRecordFormats.ModeChangeRecord:
                        // Each value is one byte widened to a char. Modes are compared as whole
                        // bytes, while for the flags only the bits under StreamingOnMask decide
                        // the recording text.
                        char current_rmode = (char)details[EventFile.ModeChangeParameters.OldModeOffset];
                        char current_rmode_flags = (char)details[EventFile.ModeChangeParameters.OldSwitchStateOffset];
                        char next_rmode = (char)details[EventFile.ModeChangeParameters.NewModeOffset];
                        char next_rmode_flags = (char)details[EventFile.ModeChangeParameters.NewSwitchStateOffset];

                        string new_mode_display = "";
                        // When the mode changes, the mode text is returned, followed by the
                        // recording start or stop when the recording flags change too.
                        if (next_rmode != current_rmode) {
                            switch ((Modes)next_rmode)

                            {
                                case Modes.FlightMode:
                                    new_mode_display = "baseline";
                                    break;

                                case Modes.MonitorMode:
                                    new_mode_display = "monitor";
                                    break;

                                default:
                                    new_mode_display = "unkown";
                                    break;
                            }

                            String logString = "Entered " + new_mode_display + " mode";

                            if (next_rmode_flags != current_rmode_flags) {
                                // The masked bits are shifted right by one before testing, so the
                                // text says started only when a masked bit above bit 0 is set.
                                logString += " and " + (((next_rmode_flags & StreamingOnMask) >> 1) != 0 ? "started recording" : "stopped recording");
                            }

                            return logString;
                        }

                        // The mode is unchanged here, so only a change in the flag byte produces
                        // text.
                        if (next_rmode_flags != current_rmode_flags) {
                            int started_recording = (next_rmode_flags & StreamingOnMask) >> 1;
                            if (started_recording != 0) {
                                return "Started recording";
                            }

                            return "Stopped recording";

                        }

                        // Neither the mode nor the flags changed, so the record has no details.
                        return "";

                    case LogRecordFormats.SyncRecord:
                        return "";

                    case LogRecordFormats.RecordingParamsRecord:
                        // The whole payload is a parameter list starting at byte 0, ended by the
                        // end row.
                        return GetAdditionalParameters(0, details);

                    case LogRecordFormats.ParamChangeRecord:
                        uint value = BitConverter.ToUInt32(details, EventFile.ParameterChangeParams.NewValueOffset);
                        uint oldValue = BitConverter.ToUInt32(details, EventFile.ParameterChangeParams.OldValueOffset);

                        char zone = (char)details[EventFile.ParameterChangeParams.ZoneOffset];
                        char param_index = (char)details[EventFile.ParameterChangeParams.IndexOffset];
                        // Only the new value is shown; the old value is read but not included in
                        // the text.
                        return GetParamDisplay(zone, param_index, value, "");
                        
                    case LogRecordFormats.DinStatusRecord:
                        // Two 32-bit words follow: the pin levels and the mask of pins that had an
                        // event.
                        uint port_state = BitConverter.ToUInt32(details, 0);
                        uint event_state = BitConverter.ToUInt32(details, 4);
                        // Both words are shown as eight hex digits; the cast to int keeps the full
                        // bit pattern, so 0x80000000 is shown as 80000000.
                        string dinString = "Digital input port status = "
                            + "0x"
                            + Convert.ToString((int)port_state, 16).PadLeft(8, '0')
                            + "; Digital input event status = "
                            + "0x"
                            + Convert.ToString((int)event_state, 16).PadLeft(8, '0')
                            + ";";
                        int din_ports_num = 32;
                        // Only pins whose bit is set in the event mask are listed. The port bit
                        // then picks rising or falling, and pins are shown one-based. An event
                        // mask of 0x5 lists pins 1 and 3.
                        for (int pinIndex = 0; pinIndex < din_ports_num; pinIndex++) {
                            bool statusBool = BitwiseCheck(event_state, pinIndex);
                            if (statusBool) {
                                bool port_state_bool = BitwiseCheck(port_state, pinIndex);
                                if (port_state_bool) {
                                    dinString += " Digital in rising edge on pin number "
                                        + Convert.ToString(pinIndex + 1)
                                        + string.Format(". Event name: {0};", placeHolderName);
                                }
                                else {
                                    dinString += " Digital in falling edge on pin number "
                                        + Convert.ToString(pinIndex + 1)
                                        + string.Format(". Event name: {0};", placeHolderName);
                                }
                            }
                        }

                        return dinString;

                    case LogRecordFormats.ShutdownRecord:
                        return "Logger was automatically shut down.";

                    case LogRecordFormats.GpsOnePpsRecordTransceiver:
                        // The payload is shown as dash-separated hex bytes, with no decoding.
                        return BitConverter.ToString(details);

                    case LogRecordFormats.GpsOnePpsRecordLogger:
                        return "GPS logger pulse";

                    case LogRecordFormats.StartupRecord:
                        // Each field is a 32-bit word at its own offset. The device, hardware and
                        // headstage words feed GenerateLoggerTypeString, which also stores the
                        // hardware version on the parser.
                        uint rfFrequency = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.RfFrequencyOffset);
                        uint dataRateId = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.RfDatarateOffset);
                        UInt32 deviceId = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.DeviceTypeOffset);
                        uint hardwareVersion = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.HardwareVersionOffset);
                        uint headStageId = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.HeadStageOffset);
                        string deviceName = GenerateLoggerTypeString((DeviceIdConstant)deviceId, hardwareVersion, headStageId);
                        uint SwVersion = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.SoftwareVersionOffset);
                        uint ModuleId = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.ModuleIdOffset);
                        uint LastFileWritten = BitConverter.ToUInt32(details, EventFile.StartupEventParameters.LastFileWrittenOffset);
                        string rangeText;
                        // Any data-rate id outside the four known rates is shown as an unknown
                        // range.
                        switch ((AvailableDataRates)dataRateId) {
                            case AvailableDataRates.VerySlowRate:
                                rangeText = "Long Range";
                                break;
                            case AvailableDataRates.SlowRate:
                                rangeText = "Medium Range";
                                break;
                            case AvailableDataRates.MediumRate:
                                rangeText = "Standard Range";
                                break;
                            case AvailableDataRates.FastRate:
                                rangeText = "FCC Compliant Range";
                                break;
                            default:
                                rangeText = "Unknown Range";
                                break;
                        }
                        return "Communication Frequency = " + rfFrequency.ToString()
                            + " Hz; Communication Range = " + rangeText
                            + "; Logger Type = " + deviceName
                            + "; SW version = " + SwVersion.ToString()
                            + "; Module ID = " + ModuleId.ToString()
                            + "; Last file written = " + LastFileWritten.ToString();

                    case LogRecordFormats.BeepRecord:
                        return "";

                    case LogRecordFormats.WarningRecord:
                        // Only warning code 0 has a text; every other code gives an empty string.
                        if (BitConverter.ToUInt16(details, 0) == 0) {
                            return "Data buffer is nearly full";
                        }

                        return "";

                    case LogRecordFormats.QuickTestRecord:

                        // The payload layout is fixed: a float at 0, 16-bit words at 4, 6 and 8,
                        // mode and switch bytes at 10 and 11, and three 16-bit words at 12, 14 and
                        // 16, so it needs at least 18 bytes.
                        float battery_voltage = BitConverter.ToSingle(details, 0);

                        // The raw word is divided by 10000, so 25000 gives 2.5.
                        float buttonTemperature = BitConverter.ToUInt16(details, 4) / 10000.0f;
                        // The signal value is half the raw word minus 122, so a raw 100 gives -72.
                        float rssi = 0.5f * BitConverter.ToUInt16(details, 6) - 122.0f;
                        ushort dropped_blocks = BitConverter.ToUInt16(details, 8);

                        ushort imp1 = BitConverter.ToUInt16(details, 12);
                        ushort imp2 = BitConverter.ToUInt16(details, 14);
                        ushort imp3 = BitConverter.ToUInt16(details, 16);

                        string impedanceDisplay = "";
                        // When all three words are zero, a single 0 is shown instead of three
                        // values.
                        if (imp1 == 0 && imp2 == 0 && imp3 == 0) {
                            impedanceDisplay = "0";
                        }
                        else {
                            impedanceDisplay = String.Format("{0}, {1}, {2}", imp1, imp2,
                                imp3);
                        }

                        string operatingMode = "";

                        OperatingMode mode = (OperatingMode)details[10];

                        Switches sw = (Switches)details[11];

                        // In the first mode the switch byte decides between the two names: only
                        // the flash streamer bit is checked.
                        if (mode == OperatingMode.rm_flight) {
                            if ((sw & Switches.sb_flashstreamer) == 0)
                                operatingMode = "Baseline";
                            else
                                operatingMode = "Recording";
                        }
                        else if (mode == OperatingMode.rm_monitor) {
                            operatingMode = "Monitor";
                        }
                        else if (mode == OperatingMode.rm_readback) {
                            operatingMode = "USB";
                        }
                        else {
                            operatingMode = "Unknown";
                        }

                        // Labels and values pair in order, so CD shows buttonTemperature and FU
                        // shows the impedance text.
                        string quickTestString = string.Format(":BV={0}V RSSI={1}"
                            + " Mode={2} CD={3} FU={4} DB={5}",
                            battery_voltage,
                            rssi,
                            operatingMode,
                            buttonTemperature,
                            impedanceDisplay,
                            dropped_blocks);

                        return quickTestString;

                    default:
                        return "";
                }
            }
            catch {
                return "";
            }
        }

        /// <summary>
        /// This method reads the device type, hardware version and headstage ID rows
        /// and returns the logger type display.
        /// </summary>
        /// <param name="details"></param>
        /// <param name="byteIndex"></param>
        /// <param name="zone"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetLoggerType(byte[] details, ref int byteIndex, char zone, char index, uint value)
        {
            // The caller passes in the device type row already read. This method then reads the
            // next two rows itself and moves byteIndex past every row it uses.
            string paramName = GetParamName(zone, index) + " = ";
            DeviceIdConstant deviceId = (DeviceIdConstant)value;
            // This moves past the device type row to the row that should hold the hardware
            // version.
            byteIndex += EventFile.NewFile.SizeOfParameterInBytes;
            GetZoneIndexValue(details, byteIndex, out zone, out index, out value);
            // On a mismatch byteIndex has moved only one row, so the loop in
            // GetAdditionalParameters goes on from the second row and shows it as an ordinary
            // parameter. The device type itself is then left out of the text.
            if (zone != (char)RecordZone.lzLogger) {
                return "";
            }

            if (index != (char)LoggerRecordZoneIndices.lziHardwareVersion) {
                return "";
            }

            uint hwVersion = value;

            byteIndex += EventFile.NewFile.SizeOfParameterInBytes;
            GetZoneIndexValue(details, byteIndex, out zone, out index, out value);

            // The zone and index of the third row are not checked, and its value is always taken
            // as the headstage. byteIndex moves past it too.
            uint headstageValue = value;
            byteIndex += EventFile.NewFile.SizeOfParameterInBytes;

            return paramName + GenerateLoggerTypeString(deviceId, hwVersion, headstageValue) + "; ";
        }

        /// <summary>
        /// This method generates a string from the logger type.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="hwVersion"></param>
        /// <param name="headstageValue"></param>
        /// <returns></returns>
        private string GenerateLoggerTypeString(DeviceIdConstant deviceType, uint hwVersion, uint headstageValue)
        {
            // This stores the hardware version on the parser as a side effect, so later code sees
            // the version from the most recently decoded startup or device type row.
            HwVersion = (int)hwVersion;
            string display_string = "";


            switch (deviceType) {
                case DeviceIdConstant.Bat: display_string += "SpikeLog-16"; break;
                // For this device the text depends on the hardware version and the headstage. With
                // hardware version 0, only one headstage value gets its own name; with version 1,
                // the listed headstages are named and others fall to a default. Any other version
                // gives an empty string.
                case DeviceIdConstant.Rat:

                    // Based on available headstage
                    if (HwVersion == 0) {
                        if (headstageValue == (uint)HeadstageTypes.SpikeLog64) {
                            display_string += "SpikeLog64";
                        }
                        else {
                            display_string += "RatLog-64";
                        }
                    }
                    else if (HwVersion == 1) {
                        switch (headstageValue) {
                            case (uint)HeadstageTypes.SpikeLog128: display_string = "SpikeLog128"; break;                            
                            case (uint)HeadstageTypes.SpikeLog64C: display_string = "SpikeLog64C"; break;
                            case (uint)HeadstageTypes.SpikeLog64D: display_string = "SpikeLog64D"; break;
                            case (uint)HeadstageTypes.SpikeLog64E: display_string = "SpikeLog64E"; break;
                            case (uint)HeadstageTypes.Cereport: display_string = "Cereport"; break;
                            case (uint)HeadstageTypes.Cereport2: display_string = "Cereport2"; break;
                            default: display_string = "Unknown logger type"; break;
                        }
                        
                    }

                    break;

                case DeviceIdConstant.LpMouse: display_string += "Low power MouseLog-8"; break;
                case DeviceIdConstant.Mouse:
                    // Versions 0 to 2 share one name and 3, 4, 5 and 9 each have their own.
                    // Versions 6 to 8 and all higher values give an empty string.
                    if (hwVersion == 0 || hwVersion == 1 || hwVersion == 2) {
                        display_string += "MouseLog-16";
                    }
                    else if (hwVersion == 3) {
                        display_string += "MouseLog-16V";
                    }
                    else if (hwVersion == 4) {
                        display_string += "MouseLog-16B";
                    }
                    else if (hwVersion == 5) {
                        display_string += "MouseLog-16C";
                    }
                    else if (hwVersion == 9) {
                        display_string += "MS9 with thermistor";
                    }

                    break;

                case DeviceIdConstant.AudioLog:
                    // Only hardware versions 1 and 2 are named; any other version gives an empty
                    // string.
                    if (HwVersion == 1) {
                        display_string += "AudioLog1";
                    }
                    else if (HwVersion == 2) {
                        display_string += "AudioLog2";
                    }

                    break;

                case DeviceIdConstant.XtrodeLogger: display_string += "XtrodeLogger"; break;
                // This device, and any device id not listed, gives an empty string.
                case DeviceIdConstant.NHStim: break;
            }

            return display_string;
        }


        /// <summary>
        /// This method reads the parameter rows up to the end marker, followed by an optional
        /// list of values terminated by 0xFFFF, and returns them as a display string.
        /// </summary>
        /// <param name="byteIndex"></param>
        /// <param name="details"></param>
        /// <returns></returns>
        private string GetAdditionalParameters(int byteIndex, byte[] details)
        {
            ushort key_end = 0xFFFF;
            string param_display = "";
            char zone, index;
            uint value;
            GetZoneIndexValue(details, byteIndex, out zone, out index, out value);
            // The loop stops only on a row whose zone, index and value all match the end marker. A
            // row that matches in just one or two fields is shown as an ordinary parameter.
            while (zone != (char)RecordZone.lzEnd || index != (char)LoggerRecordZoneIndices.lziEnd || value != 0xFFFFFFFF) {
                // A device type row is handed to GetLoggerType, which takes up to three rows and
                // moves byteIndex itself. Every other row takes one row and moves it here.
                if (zone == (char)RecordZone.lzLogger && index == (char)LoggerRecordZoneIndices.lziDeviceType) {
                    param_display += GetLoggerType(details, ref byteIndex, zone, index, value);
                }
                else {
                    param_display += GetParamDisplay(zone, index, value, "; ");
                    byteIndex += EventFile.NewFile.SizeOfParameterInBytes;
                }
                GetZoneIndexValue(details, byteIndex, out zone, out index, out value);
            }

            // This skips the end row; if nothing follows it, only the parameter rows are returned.
            byteIndex += EventFile.NewFile.SizeOfParameterInBytes;
            if (byteIndex >= details.Length) {
                return param_display;
            }
            // The trailing list has a two-byte zone and index header, then 16-bit values up to
            // 0xFFFF. The bytes z, i, 03 00, 05 00, FF FF give the list {3, 5}.
            zone = (char)details[byteIndex];
            index = (char)details[byteIndex + 1];
            byteIndex += 2;
            List<int> valueList = new List<int>(256);
            // If the 0xFFFF word is missing, the read runs past the array and throws. GetDetails
            // catches this, so the whole details text becomes empty.
            for (ushort val = BitConverter.ToUInt16(details, byteIndex); val != key_end; val = BitConverter.ToUInt16(details, byteIndex)) {
                valueList.Add(val);
                byteIndex += 2;
            }

            if (valueList.Count > 0) {
                // value still holds the end row's value from the loop above, and it is passed
                // along with the channel list.
                param_display += GetParamDisplay(zone, index, value, "; ", channelList: valueList.ToArray());
            }

            return param_display;
        }

        /// <summary>
        /// This method extracts the zone (logger, digin, head etc), index (header bytes) and parameter value
        /// from a six byte row.
        /// </summary>
        /// <param name="details"></param>
        /// <param name="byteIndex"></param>
        /// <param name="zone"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        private void GetZoneIndexValue(byte[] details, int byteIndex, out char zone, out char index, out uint value)
        {
            // The row layout comes from the NewFile offsets, and the value is read in machine byte
            // order, so the row must hold four bytes at the value offset.
            zone = (char)details[byteIndex + EventFile.NewFile.ZoneOffsetInParameter];
            index = (char)details[byteIndex + EventFile.NewFile.IndexOffsetInParameter];
            value = BitConverter.ToUInt32(details, byteIndex + EventFile.NewFile.ValueOffsetInParameter);
        }

        #endregion
    }
}
