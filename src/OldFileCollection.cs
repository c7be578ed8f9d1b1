/*
 * Checks the arguments as old-format event log files and accepts the set only when exactly one
 * such file is given.
 */
namespace Event_File_Reader_9_2
{
    /// <summary>
    /// An old-format log: exactly one .NLE file, held in EventLogFiles.
    /// </summary>
    class OldFileCollection : FileCollection
    {
        internal override int SetUpFileCollection(string[] args, ProgramRunType runType)
        {
            ErrorStatus status = SortArguments(args, FileType.OldFileEventLogFile, out string[] inputFiles);
            if (status == ErrorStatus.Ok && inputFiles.Length != 1)
            {
                status = ErrorStatus.InvalidFileCollection;
            }
            // On any failure EventLogFiles is set empty, so a failed call never keeps files from
            // an earlier one.
            EventLogFiles = status == ErrorStatus.Ok ? inputFiles : new string[0];
            return (int)status;
        }
    }
}
