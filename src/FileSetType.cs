/*
 * Tells a new file format set (0) apart from an old one (1).
 */
namespace Event_File_Reader_9_2
{
    enum FileSetType
    {
        NewFileFormat = 0,
        OldFileFormat = 1
    }
}
