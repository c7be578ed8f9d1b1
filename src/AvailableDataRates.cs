/*
 * Four data rates numbered 0 to 3, and NumDataRates gives their count, 4.
 */
namespace Event_File_Reader_9_2
{
    enum AvailableDataRates
    {
        VerySlowRate = 0,
        SlowRate = 1,
        MediumRate = 2,
        FastRate = 3,
        NumDataRates = 4
    }
}
