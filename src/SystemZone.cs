/*
 * Names the System zone's parameter indices, the zone numbered 0 in ParamZones;
 * LoggerRecordZoneIndices reuses three of these values for its rows.
 */
namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Values 0 to 30 without gaps. StoredTime is 4 and HwVersion is 28 (0x1C), as the parsers
    /// read them.
    /// </summary>
    enum SystemZone
    {
        /// <summary>
        /// SanityCheck, index 0, is also the logger-zone device-type row.
        /// </summary>
        SanityCheck = 0,
        SwVersion = 1,
        ModuleId = 2,
        MsCount = 3,
        StoredTime = 4,
        Date = 5,
        MsReference = 6,
        BatResolution = 7,
        TempResolution = 8,
        ImpResolution = 9,
        CurentTime = 10,
        NumHardFaults = 11,
        SequenceNumber = 12,
        ShutdownVoltage = 13,
        RssiCalibrationConstant = 14,
        RadioLoggerSleepTime = 15,
        RadioLoggerOnTime = 16,
        LowVdd = 17,
        FineTimingFrequency = 18,
        ClockDiffConstDelay = 19,
        LoggerFrequencyTune = 20,
        DoubleCoreClock = 21,
        VbatCalibration = 22,
        SelfTimedLoggingDownTime = 23,
        SelfTimedLoggingUpTime = 24,
        SelfTimedLogEnable = 25,
        SelfTimedNumberOfCycles = 26,
        WriteSelfTimingToFlash = 27,
        /// <summary>
        /// Changing HwVersion or Date also moves the matching LoggerRecordZoneIndices member, whose
        /// value is taken from here.
        /// </summary>
        HwVersion = 28,
        TransmissionDelay = 29,
        RTKEnabled = 30
    }
}
