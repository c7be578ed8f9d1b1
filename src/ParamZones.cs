namespace Event_File_Reader_9_2
{
    /// <summary>
    /// The zone byte of a parameter. System, Stimulator, DataStreamer, Channel, Led and Radio are
    /// fixed by the header and parameter rows that the parsers read; the others follow in order.
    /// </summary>
    enum ParamZones
    {
        System = 0,
        Stimulator = 1,
        DataStreamer = 2,
        Channel = 7,
        Led = 14,
        Radio = 15,
        File = 16,
        MotionSensor = 17,
        Altimeter = 18,
        Gps = 19
    }
}
