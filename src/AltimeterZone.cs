/*
 * Names the AltimeterZone values 1 and 3; value 2 has no name.
 */
namespace Event_File_Reader_9_2
{
    public enum AltimeterZone // AM
    {
        Frequency = 1,
        IsLogging = 3
    }
}
