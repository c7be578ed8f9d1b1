namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Values 0 to 13 without gaps. The old header's entries (1,0) and (1,1) are the clock period
    /// and the DAC resolution.
    /// </summary>
    enum StimZone
    {
        ClockPeriod = 0,
        DacResolution = 1,
        AutoPowerDown = 2,
        ImpedanceResult = 3,
        SeriesResistance = 4,
        ToneClockFrequency = 5,
        AbortToneSequence = 6,
        TrimStimulusSymmetry = 7,
        ToneJitterMs = 8,
        ToneFrequency = 9,
        TonePeriod = 10,
        ToneOntime = 11,
        ToneEnable = 12,
        ToneLogTones = 13
    }
}
