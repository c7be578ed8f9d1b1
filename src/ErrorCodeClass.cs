/*
 * Holds a status for loading and queries, and turns any ErrorStatus value into the message shown
 * for it.
 */
namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Passed as an object into record extraction, so the callee can set ErrorStatus and the caller
    /// reads it afterwards; a new instance starts at Ok.
    /// </summary>
    class ErrorCodeClass
    {
        internal ErrorStatus ErrorStatus { get; set; }

        internal ErrorCodeClass()
        {
            ErrorStatus = ErrorStatus.Ok;
        }

        /// <summary>
        /// Each listed status has fixed text; any other value, including an int outside the enum
        /// cast to ErrorStatus, falls through to the unknown-error text.
        /// </summary>
        internal static string GetErrorMessage(ErrorStatus errorStatus)
        {
            switch (errorStatus)
            {
                case ErrorStatus.Canceled:
                    return "Operation canceled before completeion.";
                case ErrorStatus.Ok:
                    return "Executed successfully.";
                case ErrorStatus.UnauthorizedFileAccess:
                    return "Error: Unauthorized file access.";
                case ErrorStatus.InputFileNotFound:
                    return "Error: The file you have requested could not be found.";
                case ErrorStatus.InvalidFileCollection:
                    return "Error: The file collection you have requested was invalid. Files must have matching prefixes and be continuously numbered and have the correct extensions.";
                case ErrorStatus.FailedToWriteToCSV:
                    return "Error: Failed to write to CSV file.";
                case ErrorStatus.CorruptedSettingsFile:
                    return "Error: The settings file has been corrupted.";
                case ErrorStatus.ReferenceToUnloadedFile:
                    return "Error: No file has been loaded. Please load a file before requesting information about the event log file.";
                case ErrorStatus.InvalidRecordRequest:
                    return "Error: The record you have requested is out of range. Please request a record greater than or equal to zero, and less than the number of records in the file.";
                case ErrorStatus.IncorrectBufferSize:
                    return "Error: The input buffer size was incorrect.";
                case ErrorStatus.InvalidDelimiter:
                    return "Error: The decimal delimiter you have entered is invalid. Please enter 0 to set the decimal delimiter to a period or 1 to set the decimal delimiter to a comma.";
                case ErrorStatus.NoBlockHeadersFound:
                    return "Error: No block headers found in this file.";
                default:
                    return "Error: An unknown error has occurred.";
            }
        }
    }
}
