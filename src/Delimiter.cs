/*
 * The field separator for CSVWriter output: comma (0) or tab (1).
 */
namespace Event_File_Reader_9_2
{
    enum Delimiter
    {
        Comma = 0,
        Tab = 1
    }
}
