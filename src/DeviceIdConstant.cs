/*
 * Fixed numeric identifiers for named device kinds; UnknownDevice is 0, apart from the others.
 */
namespace Event_File_Reader_9_2
{
    enum DeviceIdConstant
    {
        Bat = 12345678,
        Mouse = 12345679,
        Rat = 12345680,
        LpMouse = 12345681,
        NHStim = 12345682,
        AudioLog = 12345683,
        XtrodeLogger = 12345690,
        UnknownDevice = 0
    }
}
