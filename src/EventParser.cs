/*
 * Translates between event type codes, read as single characters, and readable labels, in both
 * directions. DecodeEventType turns a character into a label by casting it to LogRecordFormats.
 * GetEventFromString maps such a label back to the enum member, so the two switches must keep
 * identical label text for a round trip to work. The class holds no state, and either method can
 * be called on its own.
 */
using System;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// This class holds functions related to recognizing and processing different event types in eve files.
    /// </summary>
    internal static class EventParser
    {
        /// <summary>
        /// This function returns a string descibing the type parameter as per the LogRecordFormats enum.
        /// This function may no longer work as intended if formats have been added, removed, or reordered in the enum without updating this part of the code at the same time.
        /// </summary>
        internal static string DecodeEventType(char type)
        {
            // The char's numeric code is cast straight to the enum, so a match depends on an enum
            // member's underlying value equalling that code. Any char converts without error, and
            // one with no matching member falls through to the default label.
            switch ((LogRecordFormats)type)
            {
                case LogRecordFormats.ErrorRecord:
                    return "Error";
                case LogRecordFormats.AliveRecord:
                    return "System running";
                case LogRecordFormats.StimulusRecord:
                    return "Stimulus";
                case LogRecordFormats.CommentRecord:
                    return "PC-generated comment";
                case LogRecordFormats.ContinuationRecord:
                    return "Continuation string";
                case LogRecordFormats.FastResetRecord:
                    return "Fast reset";
                case LogRecordFormats.NewFileRecord:
                    return "File started";
                case LogRecordFormats.LedRecord:
                    return "Red-LED event";
                case LogRecordFormats.IrLedRecord:
                    return "Green/IR-LED event";
                case LogRecordFormats.TextRecord:
                    return "Free text";
                case LogRecordFormats.PulseIRecord:
                    return "Digital in";
                case LogRecordFormats.PulseORecord:
                    return "Digital out";
                case LogRecordFormats.IrigRecord:
                    return "IRIG-J2 sequence";
                case LogRecordFormats.ModeChangeRecord:
                    return "Mode change";
                case LogRecordFormats.SyncRecord:
                    return "Clocks synchronized";
                case LogRecordFormats.RecordingParamsRecord:
                    return "Recording parameters";
                case LogRecordFormats.ParamChangeRecord:
                    return "Parameter change";
                // This label is the same one returned for PulseIRecord, so GetEventFromString
                // turns it back into PulseIRecord. A DinStatusRecord therefore does not survive a
                // round trip through its label.
                case LogRecordFormats.DinStatusRecord:
                    return "Digital in";
                case LogRecordFormats.ShutdownRecord:
                    return "Automatic shutdown";
                case LogRecordFormats.GpsOnePpsRecordTransceiver:
                    return "GPS Timing Pulse";
                case LogRecordFormats.GpsOnePpsRecordLogger:
                    return "GPS Time String";
                case LogRecordFormats.StartupRecord:
                    return "Startup";
                case LogRecordFormats.BeepRecord:
                    return "Tone generated";
                case LogRecordFormats.WarningRecord:
                    return "Warning";
                case LogRecordFormats.EventLoggingErrorRecord:
                    return "Event logging error";
                case LogRecordFormats.QuickTestRecord:
                    return "General check";
                // Every unmatched code ends here. GetEventFromString has no case for this text, so
                // it maps back to UnknownEventRecord only through that method's own default.
                default:
                    return "Unknown event type";
            }
        }

        /// <summary>
        /// This function returns the LogRecordFormats enum based on the input string.
        /// </summary>
        internal static LogRecordFormats GetEventFromString(string eventString)
        {
            // Matching is exact and case-sensitive, so a label with different casing or extra
            // spaces falls to the default. A null string also reaches the default, because no case
            // is null.
            switch (eventString)
            {
                case "Error":
                    return LogRecordFormats.ErrorRecord;
                case "System running":
                    return LogRecordFormats.AliveRecord;
                case "Stimulus":
                    return LogRecordFormats.StimulusRecord;
                case "PC-generated comment":
                    return LogRecordFormats.CommentRecord;
                case "Continuation string":
                    return LogRecordFormats.ContinuationRecord;
                case "Fast reset":
                    return LogRecordFormats.FastResetRecord;
                case "File started":
                    return LogRecordFormats.NewFileRecord;
                case "Red-LED event":
                    return LogRecordFormats.LedRecord;
                case "Green/IR-LED event":
                    return LogRecordFormats.IrLedRecord;
                case "Free text":
                    return LogRecordFormats.TextRecord;
                // This text is produced for both PulseIRecord and DinStatusRecord, but only
                // PulseIRecord is returned for it here.
                case "Digital in":
                    return LogRecordFormats.PulseIRecord;
                case "Digital out":
                    return LogRecordFormats.PulseORecord;
                case "IRIG-J2 sequence":
                    return LogRecordFormats.IrigRecord;
                case "Mode change":
                    return LogRecordFormats.ModeChangeRecord;
                case "Clocks synchronized":
                    return LogRecordFormats.SyncRecord;
                case "Recording parameters":
                    return LogRecordFormats.RecordingParamsRecord;
                case "Parameter change":
                    return LogRecordFormats.ParamChangeRecord;
                case "Automatic shutdown":
                    return LogRecordFormats.ShutdownRecord;
                case "GPS Timing Pulse":
                    return LogRecordFormats.GpsOnePpsRecordTransceiver;
                case "GPS Time String":
                    return LogRecordFormats.GpsOnePpsRecordLogger;
                case "Startup":
                    return LogRecordFormats.StartupRecord;
                case "Tone generated":
                    return LogRecordFormats.BeepRecord;
                case "Warning":
                    return LogRecordFormats.WarningRecord;
                case "Event logging error":
                    return LogRecordFormats.EventLoggingErrorRecord;
                case "General check":
                    return LogRecordFormats.QuickTestRecord;
                // Any text not listed here, including the "Unknown event type" label, yields
                // UnknownEventRecord, so callers can test for that member instead of handling an
                // error.
                default:
                    return LogRecordFormats.UnknownEventRecord;
            }
        }
    }
}
