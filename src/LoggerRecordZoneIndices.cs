namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Index byte of a logger-zone row. The file threshold of a file-start record is its date, so
    /// it is shown as SystemZone.Date. lziEnd marks the row that ends the list.
    /// </summary>
    enum LoggerRecordZoneIndices
    {
        lziDeviceType = SystemZone.SanityCheck,
        lziFileThreshold = SystemZone.Date,
        lziHardwareVersion = SystemZone.HwVersion,
        lziEnd = 0xFF
    }
}
