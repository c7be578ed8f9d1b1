/*
 * Numbers 1 to 20 name the FileStartParams slots, such as channel count, sampling, filters, data
 * bit settings and sensor ranges, and 0 means Empty. Year through Second take 15 to 20 in calendar
 * order.
 */
namespace Event_File_Reader_9_2
{
    public enum FileStartParams
    {
        Empty = 0,
        FileIndex = 1,
        NumberOfChannels = 2,
        SamplingPeriod = 3,
        AdcResolution = 4,
        HighPassFilter = 5,
        LowPassFilter = 6,
        NeuralDataSigned = 7,
        NumberOfNeuralBits = 8,
        AudioSamplingRate = 9,
        AudioGain = 10,
        AudioDataSigned = 11,
        NumberOfAudioBits = 12,
        AccelerometerRange = 13,
        GyroscopeRange = 14,
        Year = 15,
        Month = 16,
        Day = 17,
        Hour = 18,
        Minute = 19,
        Second = 20
    }
}
