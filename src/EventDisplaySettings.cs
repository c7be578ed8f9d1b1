/*
 * Keeps the display choices for event records: one bool per LogRecordFormats value, a name and
 * edge filter for each of four digital-input pins, and the time window used to judge warnings.
 * Reflection matches the bools to enum values by name, so the INI reader and writers handle one
 * key per included record type, then per-pin sections and an admin section. FilterDinEvent trims
 * digital-input records against the pin settings, and SetWarningsInfo relabels isolated warnings
 * as Information. ReadSettingsFromFile allocates the pin arrays, so it must run before the pin
 * setters, the writer or FilterDinEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    class EventDisplaySettings
    {
        // Maximum number of Dins
        internal const int maxNumberOfPins = 4;

        // Event Records

        internal bool ErrorRecord { get; private set; }
        /// <summary>
        /// Each bool named after a LogRecordFormats value is found by that exact name through
        /// reflection; renaming one without renaming the enum member makes GetProperty return null,
        /// and the lookup calls then throw.
        /// </summary>
        internal bool AliveRecord { get; private set; }
        internal bool StimulusRecord { get; private set; }
        internal bool CommentRecord { get; private set; }
        internal bool ContinuationRecord { get; private set; }
        internal bool GpsOnePpsRecordLogger { get; private set; }
        internal bool GpsOnePpsRecordTransceiver { get; private set; }
        internal bool FastResetRecord { get; private set; }
        internal bool NewFileRecord { get; private set; }
        internal bool IrLedRecord { get; private set; }
        internal bool LedRecord { get; private set; }
        internal bool TextRecord { get; private set; }
        private bool pulseIRecord;
        /// <summary>
        /// Setting PulseIRecord also sets DinStatusRecord, which is never read from or written to
        /// the file, so both kinds of digital-input record are shown or hidden together.
        /// </summary>
        internal bool PulseIRecord
        {
            get => pulseIRecord;
            set
            {
                pulseIRecord = value;
                DinStatusRecord = value;
            }
        }
        internal bool PulseORecord { get; private set; }
        internal bool IrigRecord { get; private set; }
        internal bool ModeChangeRecord { get; private set; }
        internal bool SyncRecord { get; private set; }
        internal bool RecordingParamsRecord { get; private set; }
        internal bool ParamChangeRecord { get; private set; }
        internal bool DinStatusRecord { get; private set; }
        internal bool ShutdownRecord { get; private set; }
        internal bool StartupRecord { get; private set; }

        internal bool BeepRecord { get; private set; }
        internal bool WarningRecord { get; private set; }
        internal bool InformationRecord { get; set; }
        internal bool EventLoggingErrorRecord { get; set; }
        internal bool QuickTestRecord { get; set; }
        /// <summary>
        /// Fixed at true with no setter; SetPropertyFromEnum returns early for it because
        /// reflection could not assign it, and RetrieveStatusFromRecordType falls back to it.
        /// </summary>
        internal bool UnknownEventRecord { get => true; }
        /// <summary>
        /// Indexed by zero-based pin number 0 to 3, and allocated only by ReadSettingsFromFile.
        /// </summary>
        internal string[] PinNames { get; private set; }
        internal RiseFallStatus[] RiseFallPinStatus { get; private set; }


        // Adjustable settings
        internal const string InfoString = "Information";
        private const int defaultWarningTimeDiffMs = 50;
        private const string adminString = "Admin";

        /// <summary>
        /// Largest gap in ms between neighbouring warnings for a warning to keep its label; it
        /// stays 0 until ReadSettingsFromFile parses the admin value.
        /// </summary>
        private int WarningTimeDifferenceMs { get; set; }


        /// <summary>
        /// Returns false at the first value that is not exactly "True" or "False", at a rise/fall
        /// value that does not parse, or at a non-integer warning gap; values assigned before that
        /// point stay applied. These strings match bool.ToString(), which the writer uses.
        /// </summary>
        internal bool ReadSettingsFromFile(string fullFilename)
        {
            PinNames = new string[maxNumberOfPins];
            RiseFallPinStatus = new RiseFallStatus[maxNumberOfPins];

            IniFile iniFile = new IniFile(fullFilename);
            LogRecordFormats[] valueArray = (LogRecordFormats[])Enum.GetValues(typeof(LogRecordFormats));

            // Loop through records
            for (int i = 0; i < valueArray.Length; i++)
            {
                if (valueArray[i] == LogRecordFormats.ContinuationRecord || valueArray[i] == LogRecordFormats.DinStatusRecord ||     // I don't want to read in the values for these two settings. Continuation
                    valueArray[i] == LogRecordFormats.UnknownEventRecord)                                                           // records will be displayed based on the current status of other record types,
                {                                                                                                                   // and unknown event records will always be displayed.
                    continue;
                }
                string boolString = iniFile.Read(valueArray[i].ToString(), null);
                bool status = false;
                if (boolString.Equals("True"))
                {
                    status = true;
                }
                else if (boolString.Equals("False"))
                {
                    status = false;
                }
                else
                {
                    return false;       // Read settings file failed. Return false, to indicate that you should use defaults instead of settings file
                }
                // This goes through the property setter, so reading PulseIRecord also updates
                // DinStatusRecord.
                SetPropertyFromEnum(valueArray[i], status);
            }

            // Information record separate from the above
            string infoString = iniFile.Read("InformationRecord", null);
            if (infoString.Equals("True"))
            {
                InformationRecord = true;
            }
            else if (infoString.Equals("False"))
            {
                InformationRecord = false;
            }
            else
            {
                return false;
            }

            // Loop through pins
            for (int i = 0; i < maxNumberOfPins; i++)
            {
                // Each pin has its own section, pin1 to pin4, holding the EventName and RiseFall
                // keys.
                PinNames[i] = iniFile.Read("EventName", $"pin{i + 1}");         // Does not need to be a valid entry
                string riseFallString = iniFile.Read("RiseFall", $"pin{i + 1}");
                // Enum.TryParse is case-sensitive here and also accepts numeric strings, so "Rise"
                // parses while "rise" fails the whole read.
                var parseSuccess = Enum.TryParse(riseFallString, out RiseFallStatus status);
                if (!parseSuccess)
                {
                    return false;
                }
                RiseFallPinStatus[i] = status;
            }

            // Warning time difference
            string warningTimeDiffString = iniFile.Read("WarningTimeDifferenceMs", adminString);
            bool success = int.TryParse(warningTimeDiffString, out int warningTimeDifferenceMs);
            if (!success)
            {
                return false;
            }
            WarningTimeDifferenceMs = warningTimeDifferenceMs;

            return true;

        }

        /// <summary>
        /// Writes "True" for each included record type, Both edges and the names Pin1Event to
        /// Pin4Event for the pins, and a 50 ms warning gap; the in-memory properties are left
        /// unchanged.
        /// </summary>
        internal void CreateDefaultSettingsFile(string fullFileName)            // Create default event file settings
        {
            IniFile iniFile = new IniFile(fullFileName);
            LogRecordFormats[] valueArray = GetListOfSettingsForIniFile();

            for (int i = 0; i < valueArray.Length; i++)
            {
                iniFile.Write(valueArray[i].ToString(), "True", null);
            }

            // InformationRecord separate
            iniFile.Write("InformationRecord", "True", null);

            // Put settings for Pins
            for (int i = 0; i < maxNumberOfPins; i++)
            {
                iniFile.Write("RiseFall", "Both", $"pin{i + 1}");
                iniFile.Write("EventName", $"Pin{i + 1}Event", $"pin{i + 1}");
            }

            // Put admin settings
            iniFile.Write("WarningTimeDifferenceMs", defaultWarningTimeDiffMs.ToString(), adminString);

        }

        /// <summary>
        /// Applies the same three exclusions as ReadSettingsFromFile, so the keys written match the
        /// keys read back.
        /// </summary>
        private LogRecordFormats[] GetListOfSettingsForIniFile()
        {
            LogRecordFormats[] valueArray = (LogRecordFormats[])Enum.GetValues(typeof(LogRecordFormats));

            // Remove records that we do not need at this time
            List<LogRecordFormats> outputList = new List<LogRecordFormats>(valueArray.Length);

            for (int i = 0; i < valueArray.Length; i++)
            {
                if (valueArray[i] == LogRecordFormats.ContinuationRecord || valueArray[i] == LogRecordFormats.DinStatusRecord ||        // Exclude these record formats
                    valueArray[i] == LogRecordFormats.UnknownEventRecord)                                                               // Exclude record format
                {
                    continue;
                }
                outputList.Add(valueArray[i]);
            }
            return outputList.ToArray();
        }

        /// <summary>
        /// Needs the pin arrays from ReadSettingsFromFile; each record bool is written with
        /// bool.ToString, so it reads back as "True" or "False".
        /// </summary>
        internal void WriteSettingsToIniFile(string fullFileName)
        {
            IniFile iniFile = new IniFile(fullFileName);
            LogRecordFormats[] valueArray = GetListOfSettingsForIniFile();

            for (int i = 0; i < valueArray.Length; i++)
            {
                bool val = RetrieveStatusFromRecordType(valueArray[i]);
                iniFile.Write(valueArray[i].ToString(), val.ToString(), null);
            }
            iniFile.Write("InformationRecord", InformationRecord.ToString(), null);

            for (int i = 0; i < maxNumberOfPins; i++)
            {
                // Enum.GetName gives the member name, e.g. "Fall", which Enum.TryParse accepts on
                // the next read.
                string riseFallString = Enum.GetName(typeof(RiseFallStatus), RiseFallPinStatus[i]);
                iniFile.Write("RiseFall", riseFallString, $"pin{i + 1}");
                iniFile.Write("EventName", $"{PinNames[i]}", $"pin{i + 1}");
            }

            iniFile.Write("WarningTimeDifferenceMs", WarningTimeDifferenceMs.ToString(), adminString);
        }



        /// <summary>
        /// The enum value's name is used as the property name, and NonPublic | Instance finds the
        /// internal properties. A value not defined in the enum gives a null name, and GetProperty
        /// then throws ArgumentNullException.
        /// </summary>
        internal void SetPropertyFromEnum(LogRecordFormats value, bool setting)
        {
            string recordType = Enum.GetName(typeof(LogRecordFormats), value);

            if (value == LogRecordFormats.UnknownEventRecord)       // Unknown record should always print. It will print whether the toggle is set to on or off
            {
                return;
            }

            System.Reflection.PropertyInfo propInfo = GetType().GetProperty(recordType, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            propInfo.SetValue(this, setting, null);
        }

        /// <summary>
        /// pinNumber is zero-based (0 to 3) for both setters; other indexes throw
        /// IndexOutOfRangeException.
        /// </summary>
        internal void SetPinStatus(int pinNumber, RiseFallStatus riseFallStatus)
        {
            RiseFallPinStatus[pinNumber] = riseFallStatus;
        }
        internal void SetPinName(int pinNumber, string eventName)
        {
            PinNames[pinNumber] = eventName;
        }

        /// <summary>
        /// Uses the same name-to-property lookup. A value with no enum name, e.g. a number cast to
        /// LogRecordFormats, falls back to UnknownEventRecord and so is always shown.
        /// </summary>
        internal bool RetrieveStatusFromRecordType(LogRecordFormats RecordType)
        {
            string recordType = Enum.GetName(typeof(LogRecordFormats), RecordType);

            if (recordType == null)             // we haven't defined this record type
            {
                return UnknownEventRecord;
            }

            System.Reflection.PropertyInfo propInfo = GetType().GetProperty(recordType, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            return (bool)propInfo.GetValue(this, null);
        }

        /// <summary>
        /// Returns the kept parts of a DinStatusRecord or PulseIRecord, each followed by ';', or an
        /// empty string when nothing is kept or the record is of another type. Pin numbers are
        /// built from every digit in the text, made zero-based, and capped at index 3.
        /// </summary>
        internal string FilterDinEvent(EventRecord thisRecord, bool display)
        {
            string[] details = thisRecord.Details.Split(';');

            List<string> processedDetailsList = new List<string>(details.Length);

            string output = "";

            if (thisRecord.EventTypeLogRecord == LogRecordFormats.DinStatusRecord)
            {

                for (int i = 0; i < details.Length; i++)
                {

                    // Port and event status parts are kept only when display is true; pin event
                    // parts are filtered by edge whatever the value of display.
                    if (display && (details[i].Contains("Digital input port status") || details[i].Contains("Digital input event status")))
                    {
                        processedDetailsList.Add(details[i]);
                    }

                    if (details[i].Contains("Event name:"))
                    {

                        // All digits in the part are joined: a part whose only digit is 3 gives
                        // pin index 2, while a part holding 1 and 2 yields 12, which is capped to
                        // index 3.
                        bool didParse = Int32.TryParse(new string(details[i].Where(Char.IsDigit).ToArray()), out int pinNumber);
                        if (!didParse)
                        {
                            // A part whose digits do not parse, e.g. one with none, shows a modal
                            // warning box and is dropped; the remaining parts are still processed.
                            MessageBox.Show("Warning: Unknown pin number. This message will be skipped.", "Unknown pin", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            continue;
                        }
                        pinNumber--;
                        pinNumber = Math.Min(pinNumber, maxNumberOfPins - 1);

                        if (details[i].Contains("rising"))
                        {

                            if (RiseFallPinStatus[pinNumber] == RiseFallStatus.Both || RiseFallPinStatus[pinNumber] == RiseFallStatus.Rise)
                            {
                                // placeHolderName is the placeholder for the pin name in the record text.
                                // It is replaced with the user's name for that pin.
                                string newEventName = details[i].Replace(FileParser.placeHolderName, PinNames[pinNumber]);
                                processedDetailsList.Add(newEventName);
                            }

                        }
                        else if (details[i].Contains("falling"))
                        {

                            if (RiseFallPinStatus[pinNumber] == RiseFallStatus.Both || RiseFallPinStatus[pinNumber] == RiseFallStatus.Fall)
                            {
                                string newEventName = details[i].Replace(FileParser.placeHolderName, PinNames[pinNumber]);
                                processedDetailsList.Add(newEventName);
                            }
                        }
                    }

                }

            }
            else if (thisRecord.EventTypeLogRecord == LogRecordFormats.PulseIRecord)
            {
                // The whole Details text supplies the pin digits. A pulse whose only digit is 2
                // and whose text contains "rising" uses index 1, and it is kept when that pin is
                // set to Rise or Both.
                string pinNumString = new string(thisRecord.Details.Where(Char.IsDigit).ToArray());
                bool didParse = Int32.TryParse(pinNumString, out int pinNumber);
                if (!didParse)
                {
                    MessageBox.Show("Warning: Unknown pin number. This message will be skipped.", "Unknown pin", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return output;
                }
                pinNumber--;
                pinNumber = Math.Min(pinNumber, maxNumberOfPins - 1);

                if (thisRecord.Details.Contains("rising"))
                {
                    if (RiseFallPinStatus[pinNumber] == RiseFallStatus.Both || RiseFallPinStatus[pinNumber] == RiseFallStatus.Rise)
                    {
                        processedDetailsList.Add(thisRecord.Details);
                    }

                }
                else if (thisRecord.Details.Contains("falling"))
                {
                    if (RiseFallPinStatus[pinNumber] == RiseFallStatus.Both || RiseFallPinStatus[pinNumber] == RiseFallStatus.Fall)
                    {
                        processedDetailsList.Add(thisRecord.Details);
                    }
                }
                // The user's pin name is added only when the pulse was kept, which after joining
                // gives "<details>; Event name: <name>;".
                if (processedDetailsList.Count > 0)
                {
                    processedDetailsList.Add($" Event name: {PinNames[pinNumber]}");
                }
            }

            // concatenate processed details list into one string
            for (int i = 0; i < processedDetailsList.Count; i++)
            {
                output += processedDetailsList[i];
                output += ";";
            }

            return output;
        }

        /// <summary>
        /// Collects, in list order, WarningRecords and ErrorRecords whose details contain "type 1",
        /// then changes EventType to Information for warnings with no close neighbour.
        /// EventTypeLogRecord stays WarningRecord, so later checks by record type still match.
        /// </summary>
        internal void SetWarningsInfo(List<EventRecord> eventRecords)
        {
            List<EventRecord> warningEvents = new List<EventRecord>(eventRecords.Count);
            for (int i = 0; i < eventRecords.Count; i++)
            {
                if (eventRecords[i].EventTypeLogRecord == LogRecordFormats.WarningRecord)
                {
                    warningEvents.Add(eventRecords[i]);
                }
                else if (eventRecords[i].EventTypeLogRecord == LogRecordFormats.ErrorRecord && eventRecords[i].Details.Contains("type 1"))
                {
                    warningEvents.Add(eventRecords[i]);          // Shows up like this - ERROR! - WYC parameters type 1
                }
            }

            // A lone warning is relabelled as Information. Errors are never relabelled.
            if (warningEvents.Count == 1 && warningEvents[0].EventTypeLogRecord == LogRecordFormats.WarningRecord)
            {
                warningEvents[0].EventType = InfoString;
            }

            else
            {
                // Neighbours are adjacent entries of this collected list and may be type-1 errors.
                // The first warning is checked only against the next entry and the last only
                // against the previous one, while a middle warning keeps its label if either gap
                // is small enough. With one warning followed by one error, the warning is compared
                // to that error.
                for (int i = 0; i < warningEvents.Count; i++)
                {
                    EventRecord thisRecord = warningEvents[i];
                    if (thisRecord.EventTypeLogRecord == LogRecordFormats.ErrorRecord)
                    {
                        continue;
                    }
                    if (i == 0)
                    {
                        bool warningIsValid = CompareWarningTimestamps(warningEvents[i + 1], thisRecord);
                        if (!warningIsValid)
                        {
                            thisRecord.EventType = InfoString;
                        }
                    }
                    else if (i == (warningEvents.Count - 1))
                    {
                        bool warningIsValid = CompareWarningTimestamps(thisRecord, warningEvents[i - 1]);
                        if (!warningIsValid)
                        {
                            thisRecord.EventType = InfoString;
                        }
                    }
                    else
                    {
                        bool isWarningBefore = CompareWarningTimestamps(thisRecord, warningEvents[i - 1]);
                        bool isWarningAfter = CompareWarningTimestamps(warningEvents[i + 1], thisRecord);
                        if (!isWarningAfter && !isWarningBefore)
                        {
                            thisRecord.EventType = InfoString;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the later record is at most WarningTimeDifferenceMs after the earlier one, so
        /// a gap equal to the limit still counts. A later time below the earlier one is treated as
        /// crossing midnight: with 50 ms allowed, 86,399,990 and 20 become 86,399,990 and
        /// 86,400,020, a 30 ms gap. The added day stays written in the record's TimeMsFromMidnight.
        /// </summary>
        private bool CompareWarningTimestamps(EventRecord laterEventRecord, EventRecord earlierEventRecord)
        {
            double MsInADay = 24 * 3600 * 1000;
            if (laterEventRecord.TimeMsFromMidnight < earlierEventRecord.TimeMsFromMidnight)
            {
                laterEventRecord.TimeMsFromMidnight += MsInADay;
            }
            if ((laterEventRecord.TimeMsFromMidnight - earlierEventRecord.TimeMsFromMidnight) > WarningTimeDifferenceMs)
            {
                return false;
            }
            return true;
        }
    }
}
