/*
 * Six modes numbered 0 to 5, in the same order as NewFileConstants.OperatingMode.
 */
namespace Event_File_Reader_9_2
{
    enum Modes
    {
        UndefinedMode = 0,
        StartupMode = 1,
        FlightMode = 2,
        MonitorMode = 3,
        ReadbackMode = 4,
        PowersaveMode = 5
    }
}
