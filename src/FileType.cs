/*
 * The kinds of file a path can be; Program switches on this value to pick a file collection.
 */
namespace Event_File_Reader_9_2
{
    enum FileType
    {
        Invalid = 0,
        OldFileEventLogFile = 1,
        NewFileFormat = 2,
        WriteToFile = 3
    }
}
