/*
 * Three edge kinds, given the implicit values 0, 1 and 2 in the listed order.
 */
namespace Event_File_Reader_9_2
{
    enum EdgeTypes
    {
        FallingEdge,
        RisingEdge,
        TrainFirstEdge
    }
}
