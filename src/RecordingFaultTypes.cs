namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Error numbers of an error record, shown as dropped block types 0 to 2, then the motion
    /// sensor restart.
    /// </summary>
    enum RecordingFaultTypes
    {
        FaultDmaStalled = 0,
        FaultSdCardTooSlow = 1,
        FaultDmaMisaligned = 2,
        FaultMotStalled = 3
    }
}
