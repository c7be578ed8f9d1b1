/*
 * Outcome codes that Program returns as the process exit code, where Ok is 0 and Canceled is -1.
 */
namespace Event_File_Reader_9_2
{
    enum ErrorStatus
    {
        Canceled = -1,
        Ok = 0,
        UnauthorizedFileAccess = 1,
        InputFileNotFound = 2,
        InvalidFileCollection = 3,
        FailedToWriteToCSV = 4,
        CorruptedSettingsFile = 5,
        ReferenceToUnloadedFile = 6,
        InvalidRecordRequest = 7,
        InvalidDelimiter = 8,
        IncorrectBufferSize = 9,
        NoBlockHeadersFound = 10
    }
}
