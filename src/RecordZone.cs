namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Zone byte of a parameter row in a new-format record. lzLogger is the System zone, and
    /// lzEnd marks the row that ends the list.
    /// </summary>
    enum RecordZone
    {
        lzLogger = ParamZones.System,
        lzEnd = 0xFF
    }
}
