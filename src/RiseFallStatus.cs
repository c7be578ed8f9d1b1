namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Which digital-in edges of a pin are shown. The names are stored as text in Settings.ini.
    /// </summary>
    enum RiseFallStatus
    {
        None = 0,
        Rise = 1,
        Fall = 2,
        Both = 3
    }
}
