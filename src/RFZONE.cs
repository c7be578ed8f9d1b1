/*
 * Names the radio zone's 21 parameter indices, each equal to the index byte of a parameter row in
 * that zone.
 */
namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Radio zone indices, 0 to 20 without gaps.
    /// </summary>
    enum RFZONE
    {
        /// <summary>
        /// The numbers are the index bytes themselves, so renumbering a member changes which
        /// parameter it names.
        /// </summary>
        ClockPeriod = 0,
        RssiMonitorOn = 1,
        PingPeriod = 2,
        PingOffset = 3,
        RxPeriod = 4,
        RxOnTime = 5,
        RssiResult = 6,
        ResponseDelay = 7,
        ResponseSkew = 8,
        BaseSerialNumber = 9,
        TxPowerByte = 10,
        RxDesensitize = 11,
        StartupFrequency = 12,
        RssiNow = 13,
        BeepOnNoCommsEn = 14,
        BeepOnNoCommsMs = 15,
        FrequencyMin = 16,
        FrequencyMax = 17,
        TuneTemp = 18,
        PulseEnable = 19,
        FrequencyTuneDither = 20
    }
}
