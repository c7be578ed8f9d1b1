/*
 * Consecutive indexes 0 to 24 name the FileZone values. They cover flash and NAND sizes and
 * pointers, file counts, the admin area, busy flags, the bad block count, SD card state and the
 * download buffer.
 */
namespace Event_File_Reader_9_2
{
    enum FileZone
    {
        FlashFileSize = 0,
        NumberOfFiles = 1,
        LastFileWritten = 2,
        FileNameRoot = 3,
        Reserved = 4,
        NumberOfFilesToRecord = 5,
        AdminFileSize = 6,
        AdminLocation = 7,
        AdminFreeSpace = 8,
        Password = 9,
        BlocktablePtr = 10,
        BlocktableSize = 11,
        FlashDataPtr = 12,
        NandWritePtr = 13,
        NandReadPtr = 14,
        NandWriteBufferSize = 15,
        NandReadBufferSize = 16,
        EraseBusy = 17,
        FormatBusy = 18,
        NumberOfBadBlocks = 19,
        SdCardPresent = 20,
        SdEventLogFlashPeriod = 21,
        DownloadBufferBase = 22,
        DownloadBufferSize = 23,
        MaximumNumberOfFiles = 24
    }
}
