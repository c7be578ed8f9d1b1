/*
 * Indexes 0 to 11 name the LED settings: on and off times, logging and status for each LED, then
 * the indicator, tricolor, Alt0 and Alt1 statuses.
 */
namespace Event_File_Reader_9_2
{
    enum LEDZone
    {
        OnTime = 0,
        OffTime = 1,
        LogEvents = 2,
        Status = 3,
        IrOnTime = 4,
        IrOffTime = 5,
        IrLogEvents = 6,
        IrStatus = 7,
        IndicatorStatus = 8,
        TricolorStatus = 9,
        Alt0Status = 10,
        Alt1Status = 11
    }
}
