/*
 * Decodes a binary event log in two stages: ReadHeader reads the 6-byte parameter entries at the
 * start of the stream and fills the device settings, and the records after them are read as 8-byte
 * lines. The field headerBuffer carries the current header line between calls.
 * SetFirstHeaderBuffer sets it, SkipRogueZeros moves it past runs of all-zero lines, and
 * ReadEventLines reads the payload lines after it, leaving the line that ended the record in its
 * place. GetDetails turns a record's type, 16-bit parameter word and payload into display text,
 * using the stimulator period, DAC resolution and channel count taken from the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Event_File_Reader_9_2
{
    public class OldFileParser : FileParser
    {
        /// <summary>
        /// Upper bound on lineIndex while zero lines are skipped; once lineIndex reaches it,
        /// SkipRogueZeros reports failure instead of reading further.
        /// </summary>
        private const int MaxEventLineIndex = 2097100;
        /* One day in 1/16 ms units */
        private const uint TicksPerDay = 1382400000;
        /// <summary>
        /// Day length in ms, used to wrap the scaled 64-bit payload time.
        /// </summary>
        private const double MsPerDay = 86400000.0;

        /// <summary>
        /// Set together with NumberOfChannels from the device type in ReadHeader; the default case
        /// gives 21 lines.
        /// </summary>
        private uint RecordingParamsRecordPayloadLines { get; set; }
        /// <summary>
        /// The current 8-byte record line, shared by SkipRogueZeros and ReadEventLines; it is null
        /// until SetFirstHeaderBuffer runs, so that call must come first.
        /// </summary>
        private byte[] headerBuffer { get; set; }

        /// <summary>
        /// Reads 6-byte entries: byte 0 is the zone, byte 1 the index and bytes 2-5 a 32-bit value.
        /// Reading stops after the entry whose value is 0xF5FFFFFF, and that entry is still
        /// handled. Returns the text of the remaining parameters, or an error string when the
        /// 500-entry cap is hit; device settings read before that stay set.
        /// </summary>
        internal string ReadHeader(BinaryReader br)
        {
            byte[] eventBuffer;
            UInt32 dataValue;
            string eventLog = "General information (when this file was initialized): ";
            int paramNum = 0;

            do
            {
                eventBuffer = br.ReadBytes(6);

                char zone = (char)eventBuffer[0];
                char index = (char)eventBuffer[1];
                dataValue = BitConverter.ToUInt32(eventBuffer.SubArray(2, 4), 0);

                /* Not stop or empty */
                if (zone != 0xFF && index != 0xFF)
                {
                    // Stimulator period and DAC resolution are kept as the scales GetDetails uses
                    // for stimulus records, and they are not added to the text.
                    if (zone == (char)ParamZones.Stimulator && index == (char)StimZone.ClockPeriod)
                    { //Stim Period
                        StimPeriod = dataValue;
                    }
                    else if (zone == (char)ParamZones.Stimulator && index == (char)StimZone.DacResolution)
                    { //Dac resolution
                        DacResolution = dataValue;
                    }
                    else if (zone == (char)ParamZones.System && index == (char)LoggerRecordZoneIndices.lziDeviceType)
                    { //Device Id
                        // The device type fixes how many channel gain bytes a recording-parameters
                        // record holds; unknown types fall back to 16 channels, the same as Bat
                        // and Mouse.
                        Device_ID = (DeviceIdConstant)dataValue;

                        /* Adjust channel count */
                        switch (Device_ID)
                        {
                            case DeviceIdConstant.Bat:
                                NumberOfChannels = 16;
                                RecordingParamsRecordPayloadLines = 21;
                                break;
                            case DeviceIdConstant.Mouse:
                                NumberOfChannels = 16;
                                RecordingParamsRecordPayloadLines = 21;
                                break;
                            case DeviceIdConstant.Rat:
                                NumberOfChannels = 32;
                                RecordingParamsRecordPayloadLines = 24;
                                break;
                            case DeviceIdConstant.LpMouse:
                                NumberOfChannels = 8;
                                RecordingParamsRecordPayloadLines = 20;
                                break;
                            default:
                                NumberOfChannels = 16;
                                RecordingParamsRecordPayloadLines = 21;
                                break;
                        }
                    }
                    else
                    {
                        // Every other parameter is appended with a '; ' separator, so the text is
                        // the fixed prefix followed by each entry in file order.
                        eventLog += GetParamDisplay(zone, index, dataValue, "; ");
                    }
                }

                // Entries with a 0xFF zone or index are counted too, so the cap limits the header
                // to 500 entries, or 3000 bytes.
                paramNum++;
            }
            while (dataValue != 0xF5FFFFFF && paramNum < 500);

            // Reaching 500 entries without the end value gives the error string instead of the
            // collected text.
            return (paramNum == 500) ? "Error in event file header" : eventLog;
        }

        /// <summary>
        /// Starts from the line in headerBuffer and reads ahead while lines are all zero, leaving
        /// the first non-zero line in headerBuffer and adding one to lineIndex for each line read.
        /// Returns false when 512 lines have been read in this call or lineIndex has reached
        /// MaxEventLineIndex. A non-zero current line returns true without reading anything.
        /// </summary>
        internal bool SkipRogueZeros(BinaryReader br, ref int lineIndex)
        {
            UInt64 headerValue = BitConverter.ToUInt64(headerBuffer, 0);

            /* Skip consecutive zero lines */
            int zeroLineCount = 0;
            // A zero line with lineIndex already at the cap skips this block and returns true
            // without reading.
            if (headerValue == 0 && lineIndex < MaxEventLineIndex)
            {
                do
                {
                    headerBuffer = br.ReadBytes(8);
                    headerValue = BitConverter.ToUInt64(headerBuffer, 0);
                    zeroLineCount++;
                    lineIndex++;
                }
                while (headerValue == 0 && zeroLineCount < 512 && lineIndex < MaxEventLineIndex);

                if (zeroLineCount >= 512 || lineIndex >= MaxEventLineIndex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the caller's first record line as headerBuffer; the array reference is kept, not
        /// copied.
        /// </summary>
        internal void SetFirstHeaderBuffer(byte[] headerBuffer)
        {
            this.headerBuffer = headerBuffer;
        }

        /// <summary>
        /// Maps a record type to display text. parameters is the 16-bit word from the header line,
        /// payload is the payload read as ASCII text, payloadByteArray holds the same bytes, and
        /// numPayloadLines counts the 8-byte lines actually read. Types with nothing to show return
        /// an empty string, and unlisted types return the payload text.
        /// </summary>
        private string GetDetails(char type, string payload, byte[] payloadByteArray, ushort parameters, int numPayloadLines)
        {
            switch ((LogRecordFormats)type)
            {
                case LogRecordFormats.ErrorRecord:
                    // The fault code is the parameter word itself; codes not listed show their
                    // number.
                    switch ((RecordingFaultTypes)parameters)
                    {
                        case RecordingFaultTypes.FaultDmaStalled:
                            return "Dropped block (type 0)";
                        case RecordingFaultTypes.FaultSdCardTooSlow:
                            return "Dropped block (type 1)";
                        case RecordingFaultTypes.FaultDmaMisaligned:
                            return "Dropped block (type 2)";
                        case RecordingFaultTypes.FaultMotStalled:
                            return "Motion sensor restart";
                        default:
                            return "Error number: " + Convert.ToString(parameters);
                    }

                case LogRecordFormats.AliveRecord:
                    return "";

                case LogRecordFormats.StimulusRecord:
                    uint electrode1;
                    uint electrode2;
                    decimal phaseWidth;
                    decimal pulsePeriod;
                    decimal amplitude1;
                    decimal amplitude2;
                    uint pulseCount;

                    // The low nibble of parameters is electrode 1, the next nibble electrode 2,
                    // and the high byte is the pulse count.
                    electrode1 = (uint)(parameters & 0x0F);
                    electrode2 = (uint)((parameters & 0xF0) >> 4);
                    // Timing words are 16-bit counts scaled by StimPeriod/1,000,000 and amplitudes
                    // are scaled by DacResolution/1,000,000, in decimal; StimPeriod 62,500 and a
                    // count of 100 give 6.25. Parameters 0x0A21 decode to electrode 1, electrode 2
                    // and a pulse count of 10.
                    phaseWidth = (StimPeriod / 1000000M) * BitConverter.ToUInt16(payloadByteArray, 0);
                    pulsePeriod = (StimPeriod / 1000000M) * BitConverter.ToUInt16(payloadByteArray, 2);
                    amplitude1 = (DacResolution / 1000000M) * BitConverter.ToUInt16(payloadByteArray, 4);
                    amplitude2 = (DacResolution / 1000000M) * BitConverter.ToUInt16(payloadByteArray, 6);
                    pulseCount = (uint)((parameters & 0xFF00) >> 8);

                    return "Stimulus:{Electrode1 = " + Convert.ToString(electrode1) +
                                         "; Electrode2 = " + Convert.ToString(electrode2) +
                                         "; Phase Width = " + Convert.ToString(phaseWidth) + "us; " +
                                         "Pulse Period = " + Convert.ToString(pulsePeriod) + "us; " +
                                         "Amplitude1 = " + Convert.ToString(amplitude1) + "uA; " +
                                         "Amplitude2 = " + Convert.ToString(amplitude2) + "uA; " +
                                         "Pulse Count = " + Convert.ToString(pulseCount) + "}";

                case LogRecordFormats.CommentRecord:
                    return payload;

                case LogRecordFormats.ContinuationRecord:
                    return payload;

                case LogRecordFormats.FastResetRecord:
                    return "";

                case LogRecordFormats.NewFileRecord:
                    // Padded to three digits, so index 7 shows as 007.
                    return "File index: " + Convert.ToString(parameters).PadLeft(3, '0');

                case LogRecordFormats.LedRecord:
                    return (parameters != 0) ? "Red-LED on" : "Red-LED off";

                case LogRecordFormats.IrLedRecord:
                    return (parameters != 0) ? "Green/IR-LED on" : "Green/IR-LED off";

                case LogRecordFormats.TextRecord:
                    return payload;

                case LogRecordFormats.PulseIRecord:
                    // The low byte selects the pin, capped at 3 and shown 1-based, so any value of
                    // 3 or more shows as pin 4. The high byte is the edge type, and codes other
                    // than rising or falling leave the edge word empty.
                    int portpin1 = Math.Min(parameters & 0xFF, 3);
                    EdgeTypes inEdgeType = (EdgeTypes)((parameters & 0xFF00) >> 8);
                    string inEdgeText = "";
                    if (inEdgeType == EdgeTypes.RisingEdge)
                    {
                        inEdgeText = "rising";
                    }
                    else if (inEdgeType == EdgeTypes.FallingEdge)
                    {
                        inEdgeText = "falling";
                    }
                    return "Digital in " + inEdgeText + " edge on pin number " + Convert.ToString(portpin1 + 1);


                case LogRecordFormats.PulseORecord:
                    // TrainFirstEdge returns its own text; edge codes other than the three listed
                    // give an empty edge word.
                    EdgeTypes outEdgeType = (EdgeTypes)((parameters & 0xFF00) >> 8);
                    string outEdgeText = "";
                    if (outEdgeType == EdgeTypes.RisingEdge)
                    {
                        outEdgeText = "rising";
                    }
                    else if (outEdgeType == EdgeTypes.FallingEdge)
                    {
                        outEdgeText = "falling";
                    }
                    else if (outEdgeType == EdgeTypes.TrainFirstEdge)
                    {
                        return "Digital out pulse train start";
                    }
                    return "Digital out " + outEdgeText + " edge.";


                case LogRecordFormats.IrigRecord:
                    return "IRIG-J2 timecode start.";

                case LogRecordFormats.ModeChangeRecord:
                    // The new mode is in the low byte and the new recording state in the high
                    // byte, while the first two payload bytes hold the previous mode and state,
                    // compared as characters. A mode change is checked before a state change.
                    byte modeType = (byte)(parameters & 0xFF);
                    int recordingState = (parameters & 0xFF00) >> 8;
                    char[] payloadChars = Encoding.ASCII.GetString(payloadByteArray).ToCharArray();
                    char previousMode = payloadChars[0];
                    char previousRecordingState = payloadChars[1];
                    string mode = "";

                    if ((char)modeType != previousMode)
                    {
                        switch ((Modes)modeType)
                        {
                            case Modes.FlightMode:
                                mode = "baseline";
                                break;
                            case Modes.MonitorMode:
                                mode = "monitor";
                                break;
                            default:
                                mode = "unknown";
                                break;
                        }
                        string modeDetail = "Entered " + mode + " mode";
                        modeDetail += (recordingState != previousRecordingState) ? " and " : "";
                        return modeDetail;
                    }
                    else if (recordingState != previousRecordingState)
                    {
                        // Only the StreamingOnMask bits of the new state count, shifted right by
                        // one; a non-zero result reads as recording started.
                        int newRecordingState = (recordingState & StreamingOnMask) >> 1;

                        return (newRecordingState != 0) ? "Started recording" : "Stopped recording";
                    }
                    else
                    {
                        return "";
                    }

                case LogRecordFormats.SyncRecord:
                    return "";

                case LogRecordFormats.RecordingParamsRecord:
                    // cycleLength and words are both derived from the payload length.
                    // cycleLength is half the payload byte count, so the loop can address every
                    // 16-bit word.
                    int payloadLength = numPayloadLines * 8;
                    int cycleLength = payloadLength / 2;
                    string details = "";

                    // Each 16-bit word holds the zone in its low byte and the index in its high
                    // byte; words is copied from the whole buffer, including bytes past the lines
                    // read.
                    ushort[] words = new ushort[payloadByteArray.Length / 2];
                    Buffer.BlockCopy(payloadByteArray, 0, words, 0, payloadByteArray.Length);

                    for (int i = 0; i < cycleLength; i++)
                    {
                        char zone = (char)(words[i] & 0xFF);
                        char index = (char)((words[i] & 0xFF00) >> 8);

                        // Channel gains 
                        if (zone == (char)ParamZones.Channel && index == 0xFF)
                        {
                            // After the gain marker word, the next NumberOfChannels bytes hold one
                            // gain per channel, and the loop then skips NumberOfChannels/2 words,
                            // so with 16 channels it moves past 8 words of gains.
                            byte[] gainBytes = payloadByteArray.SubArray(2 * (i + 1), (int)NumberOfChannels);
                            int[] channelGains = new int[gainBytes.Length];
                            for (int chgain = 0; chgain < NumberOfChannels; chgain++)
                            {
                                channelGains[chgain] = gainBytes[chgain];
                            }
                            details += GetParamDisplay(zone, index, 0, "; ", channelGains);
                            i += (int)NumberOfChannels / 2;
                        }
                        else if (zone != 0xFF && index != 0xFF)
                        {
                            // Any other entry has a 32-bit value in the next two words: with the
                            // entry at word 3 the value is bytes 8-11 and the loop resumes at word
                            // 6. Words with a 0xFF zone or index are passed over one word at a
                            // time.
                            uint value = BitConverter.ToUInt32(payloadByteArray, 2 * (i + 1));
                            details += GetParamDisplay(zone, index, value, "; ");
                            i += 2;

                            /* HW version */
                            if (zone == (char)ParamZones.System && index == (char)SystemZone.HwVersion)
                            {
                                // HwVersion is updated while the text is built, so decoding this
                                // record changes parser state.
                                HwVersion = (int)value;
                            }
                        }
                    }
                    return details;

                case LogRecordFormats.ParamChangeRecord:
                    // The zone is in the low byte, the index in the high byte and the value in the
                    // first four payload bytes; no separator is added because this is a single
                    // entry.
                    return GetParamDisplay((char)(parameters & 0xFF), (char)((parameters & 0xFF00) >> 8), BitConverter.ToUInt32(payloadByteArray, 0), "");

                case LogRecordFormats.DinStatusRecord:
                    // Port status is payload bytes 8-11 and event status is bytes 12-15, each
                    // shown as eight hex digits.
                    uint digitalPortStatus = BitConverter.ToUInt32(payloadByteArray, 8);
                    uint digitalEventStatus = BitConverter.ToUInt32(payloadByteArray, 12);

                    string details_status = "Digital input port status = 0x" + Convert.ToString(digitalPortStatus, 16).PadLeft(8, '0') + "; " +
                                            "Digital input event status = 0x" + Convert.ToString(digitalEventStatus, 16).PadLeft(8, '0') + ";";

                    int inputPorts = 32;
                    // Pins are numbered j+1 for j from 0 to 31. A pin is listed only when
                    // BitwiseCheck reports its event-status bit, and its port-status bit then
                    // selects rising or falling.
                    for (int j = 0; j < inputPorts; j++)
                    {
                        bool eventStatus = BitwiseCheck(digitalEventStatus, j);
                        if (eventStatus)
                        {
                            bool digPortStatus = BitwiseCheck(digitalPortStatus, j);
                            if (digPortStatus)
                            {
                                details_status += " Digital in rising edge on pin number " + Convert.ToString(j + 1) + string.Format(". Event name: {0};", placeHolderName);
                            }
                            else
                            {
                                details_status += " Digital in falling edge on pin number " + Convert.ToString(j + 1) + string.Format(". Event name: {0};", placeHolderName);
                            }
                        }
                    }
                    return details_status;

                case LogRecordFormats.ShutdownRecord:
                    return "Logger was automatically shut down.";

                case LogRecordFormats.GpsOnePpsRecordTransceiver:
                    return "";

                case LogRecordFormats.GpsOnePpsRecordLogger:
                    // Shows ten characters of the payload text, starting at the fifth.
                    return "GPS time = " + payload.Substring(4, 10);

                case LogRecordFormats.StartupRecord:
                    string range;
                    // Payload bytes 4-7 hold the data-rate code that selects the range label, and
                    // bytes 0-3 hold the frequency shown in Hz.
                    switch ((AvailableDataRates)BitConverter.ToUInt32(payloadByteArray, 4))
                    {
                        case AvailableDataRates.VerySlowRate:
                            range = "Long Range";
                            break;
                        case AvailableDataRates.SlowRate:
                            range = "Medium Range";
                            break;
                        case AvailableDataRates.MediumRate:
                            range = "Standard Range";
                            break;
                        case AvailableDataRates.FastRate:
                            range = "FCC Compliant Range";
                            break;
                        default:
                            range = "Unknown Range";
                            break;
                    }

                    return "Communication Frequency = " + Convert.ToString(BitConverter.ToUInt32(payloadByteArray, 0)) + "Hz" +
                                    "; Communication Range = " + range;

                case LogRecordFormats.BeepRecord:
                    return "";

                case LogRecordFormats.WarningRecord:
                    // Only a zero first payload word gives text; any other value gives an empty
                    // string.
                    return (BitConverter.ToUInt16(payloadByteArray, 0) == 0) ? "Data buffer is nearly full" : "";

                case LogRecordFormats.QuickTestRecord:
                    return payload;

                case LogRecordFormats.EventLoggingErrorRecord:
                    return payload;

                default:
                    return payload;
            }
        }

        /// <summary>
        /// Parses one record from the header line in headerBuffer: bytes 0-3 are a time value,
        /// bytes 4-5 the parameter word and byte 6 the record type. The 8-byte lines that follow
        /// are payload until a line with 0x1D in byte 7 or an all-zero line, which is kept in
        /// headerBuffer as the next header. An all-zero header returns an empty record and reads
        /// nothing.
        /// </summary>
        internal EventRecord ReadEventLines(BinaryReader br, ref int lineIndex, ref int EventNumber, EventRecord parentRecord)
        {
            /* Read event */
            UInt64 headerValue = BitConverter.ToUInt64(headerBuffer, 0);
            Byte[] eventBuffer = new byte[headerBuffer.Length];
            EventRecord parsedEvent = new EventRecord();

            string eventLog = "";

            headerBuffer.CopyTo(eventBuffer, 0);

            if (headerValue != 0)
            {
                string payLoad = "";
                int numLines = 0;
                // Starts at 1000 bytes and grows as lines arrive, so the fixed offsets GetDetails
                // reads fall inside the buffer even for short payloads.
                Byte[] payloadBuffer = new byte[1000];
                // Held as a double so the same variable can carry the scaled 64-bit time later;
                // 0xFFFFFFFF here makes the code take the time from the first eight payload bytes.
                double dataValue = BitConverter.ToUInt32(headerBuffer, 0);
                char eventType = (char)(headerBuffer[6]);
                int parameters = BitConverter.ToUInt16(headerBuffer, 4);

                parsedEvent.EventType = EventParser.DecodeEventType(eventType);

                do
                {
                    eventBuffer = br.ReadBytes(8);
                    headerValue = BitConverter.ToUInt64(eventBuffer, 0);

                    char[] val = Encoding.ASCII.GetString(eventBuffer).ToCharArray();
                    // Stops on the terminator line or on an all-zero line before it is added to
                    // the payload, so lineIndex counts only payload lines.
                    if (eventBuffer[7] == 0x1D || headerValue == 0)
                    {
                        break;
                    }
                    else
                    {
                        if (numLines * 8 + eventBuffer.Length > payloadBuffer.Length)
                        {
                            // Grows to at least twice the current size, so the copy below always
                            // fits.
                            Array.Resize(ref payloadBuffer, Math.Max(payloadBuffer.Length * 2, numLines * 8 + eventBuffer.Length));
                        }
                        Buffer.BlockCopy(eventBuffer, 0, payloadBuffer, numLines * 8, eventBuffer.Length);
                        payLoad += new string(val);
                        numLines++;
                        lineIndex++;
                    }
                }
                while (eventBuffer[7] != 0x1D); /* Not stop bit */

                // The line that ended the payload becomes the next header; when it is all zero,
                // SkipRogueZeros steps over it on the next pass.
                headerBuffer = eventBuffer;
                eventLog = GetDetails(eventType, payLoad, payloadBuffer, (ushort)parameters, numLines);

                parsedEvent.Details = eventLog;
                LogRecordFormats event_type = (LogRecordFormats)eventType;
                parsedEvent.EventTypeLogRecord = event_type;

                if (event_type == LogRecordFormats.ContinuationRecord)
                {
                    parsedEvent.EventType = "Continuation record";
                    // Continuation records reuse the parent's event number, get no time and do not
                    // advance EventNumber; parentRecord must not be null here.
                    parsedEvent.EventNumber = parentRecord.EventNumber;
                }
                else
                {

                    if (event_type == LogRecordFormats.PulseIRecord || event_type == LogRecordFormats.PulseORecord || event_type == LogRecordFormats.IrigRecord ||
                                event_type == LogRecordFormats.GpsOnePpsRecordTransceiver || event_type == LogRecordFormats.DinStatusRecord)
                    {
                        // These record types always get Transceiver as the time source. When the
                        // header time is not 0xFFFFFFFF, PulseI uses the header ticks and the
                        // other types take their time from the first eight payload bytes.
                        if (dataValue == (double)UInt32.MaxValue)
                        {
                            parsedEvent.TimeSource = "Transceiver";
                        }
                        else
                        {
                            if (event_type == LogRecordFormats.PulseIRecord)
                            {
                                // PulseI ticks are reduced modulo a day; the general branch below
                                // then recomputes the timestamp and milliseconds from the same
                                // ticks.
                                uint ticksOfDay = (uint)dataValue;
                                while (ticksOfDay >= TicksPerDay)
                                {
                                    ticksOfDay = ticksOfDay - TicksPerDay;
                                }
                                parsedEvent.TimeMsFromMidnight = ticksOfDay;
                                parsedEvent.TimeStamp = DateTimeConversion.ConvertTime(ticksOfDay, true, false);
                            }
                            else
                            {
                                dataValue = BitConverter.ToUInt64(payloadBuffer, 0);
                            }
                            parsedEvent.TimeSource = "Transceiver";
                        }
                    }
                    else if (event_type == LogRecordFormats.StartupRecord)
                    {
                        parsedEvent.TimeSource = "None";
                    }
                    else
                    {
                        parsedEvent.TimeSource = "Logger";
                    }

                    if (dataValue == (double)UInt32.MaxValue)
                    {
                        // The 64-bit payload time is divided by 600,000 and wrapped to one day, so
                        // 60,000,000 gives 100; no formatted timestamp is made in this case.
                        dataValue = BitConverter.ToInt64(payloadBuffer, 0) / 600000.0;

                        while (dataValue >= MsPerDay)
                        {
                            dataValue = dataValue - MsPerDay;
                        }
                        parsedEvent.TimeStamp = "";
                        parsedEvent.TimeMsFromMidnight = dataValue;
                    }
                    else
                    {
                        // Ticks are reduced modulo a day and then divided by 16 with integer
                        // division, so 175 ticks gives 10 ms.
                        uint ticksOfDay = (uint)dataValue;
                        while (ticksOfDay >= TicksPerDay)
                        {
                            ticksOfDay = ticksOfDay - TicksPerDay;
                        }
                        parsedEvent.TimeStamp = DateTimeConversion.ConvertTime(ticksOfDay, true, false);
                        parsedEvent.TimeMsFromMidnight = ticksOfDay / 16;
                    }

                    // Every record except a continuation takes the next number from the counter
                    // the caller passes in.
                    parsedEvent.EventNumber = EventNumber;
                    EventNumber++;

                    // Free-text and PC comment records also copy their fields into parentRecord,
                    // so parentRecord must not be null for these types; the returned record keeps
                    // its own copy.
                    if (parsedEvent.EventType.Equals("Free text") || parsedEvent.EventType.Equals("PC-generated comment"))
                    {
                        parentRecord.UpdateEventRecord(parsedEvent.EventNumber, parsedEvent.TimeStamp,
                            parsedEvent.TimeMsFromMidnight, parsedEvent.TimeSource, parsedEvent.FileIndex,
                            parsedEvent.EventType, parsedEvent.Details);

                        parentRecord.EventTypeLogRecord = parsedEvent.EventTypeLogRecord;
                    }
                }
            }

            return parsedEvent;
        }
    }
}
