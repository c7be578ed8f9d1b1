/*
 * Two decimal separator choices: system defined (0) or period (1).
 */
namespace Event_File_Reader_9_2
{
    enum DecimalDelimiter
    {
        SystemDefined = 0,
        Period = 1
    }
}
