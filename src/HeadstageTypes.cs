/*
 * Headstage kind codes that run from 13 to 19 in the listed order.
 */
namespace Event_File_Reader_9_2
{
    public enum HeadstageTypes
    {
        SpikeLog64 = 13,
        SpikeLog128 = 14,
        Cereport = 15,
        SpikeLog64C = 16,
        SpikeLog64D = 17,
        SpikeLog64E = 18,
        Cereport2 = 19
    }
}
