/*
 * Two file layouts: flat (0) and block (1).
 */
namespace Event_File_Reader_9_2
{
    public enum FileFormat
    {
        FlatFileFormat = 0,
        BlockFileFormat = 1
    }
}
