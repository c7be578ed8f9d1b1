namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Motion sensor zone indices, 0 to 5 without gaps.
    /// </summary>
    enum MotionSensorZone
    {
        Enabled = 0,
        Channel = 1,
        BufferSize = 2,
        MonitorAcquisition = 3,
        GyroscopeRange = 4,
        AccelerometerRange = 5
    }
}
