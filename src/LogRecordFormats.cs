/*
 * Record type codes, each with a Description attribute that holds readable text for that type. The
 * numeric values are not declared in ascending order, and each value is used only once.
 * PulseIRecord and DinStatusRecord share the text Digital in, so only the numeric value tells them
 * apart; CSVWriter filters DinStatusRecord rows on their own path.
 */
using System.ComponentModel;

namespace Event_File_Reader_9_2
{
    enum LogRecordFormats
    {
        [Description("Error")]
        ErrorRecord = 69,
        [Description("System running")]
        AliveRecord = 65,
        [Description("Stimulus")]
        StimulusRecord = 83,
        [Description("PC-generated comment")]
        CommentRecord = 67,
        [Description("Continuation string")]
        ContinuationRecord = 68,
        [Description("GPS Timing Pulse")]
        GpsOnePpsRecordTransceiver = 71,
        [Description("GPS Time String")]
        GpsOnePpsRecordLogger = 103,
        [Description("Fast reset")]
        FastResetRecord = 82,
        [Description("File started")]
        NewFileRecord = 70,
        [Description("Green/IR-LED event")]
        IrLedRecord = 75,
        [Description("Red-LED event")]
        LedRecord = 76,
        [Description("Free text")]
        TextRecord = 84,
        [Description("Digital in")]
        PulseIRecord = 73,
        [Description("Digital out")]
        PulseORecord = 79,
        [Description("IRIG-J2 sequence")]
        IrigRecord = 74,
        [Description("Mode change")]
        ModeChangeRecord = 77,
        [Description("Clocks synchronized")]
        SyncRecord = 89,
        [Description("Recording parameters")]
        RecordingParamsRecord = 78,
        [Description("Parameter change")]
        ParamChangeRecord = 80,
        /// <summary>
        /// The same description as PulseIRecord, 73, though the value differs.
        /// </summary>
        [Description("Digital in")]
        DinStatusRecord = 87,
        [Description("Automatic shutdown")]
        ShutdownRecord = 88,
        [Description("Startup")]
        StartupRecord = 90,
        [Description("Tone generated")]
        BeepRecord = 66,
        [Description("Warning")]
        WarningRecord = 119,
        [Description("Event logging error")]
        EventLoggingErrorRecord = 86,
        [Description("General check")]
        QuickTestRecord = 81,
        /// <summary>
        /// Kept well above the other values, which are all below 120.
        /// </summary>
        [Description("Unknown event type")]
        UnknownEventRecord = 1000
    }
}
