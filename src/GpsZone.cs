/*
 * Names a single GpsZone value, IsLogging, as 1.
 */
namespace Event_File_Reader_9_2
{
    public enum GpsZone
    {
        IsLogging = 1
    }
}
