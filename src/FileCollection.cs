using System;
using System.IO;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// The files named on the command line or chosen in a dialog: the input files, at most one
    /// CSV file to write and the delimiter for it. Each format checks its own input set.
    /// </summary>
    abstract class FileCollection
    {
        private const string oldFileExtension = ".NLE";
        private const string newFileExtension = ".DF1";
        private const string writeFileExtension = ".csv";

        /// <summary>
        /// The event log files: the one old-format file, or the new format's EVENT files.
        /// </summary>
        internal string[] EventLogFiles { get; set; } = new string[0];
        /// <summary>
        /// The CSV file to write, or null when none was given.
        /// </summary>
        internal string WriteToFile { get; set; }
        internal Delimiter Delimiter { get; set; } = Delimiter.Comma;

        /// <summary>
        /// Sorts args into the input files, the output file and the delimiter word that may follow
        /// it, then checks the inputs. Returns an ErrorStatus as int.
        /// </summary>
        internal abstract int SetUpFileCollection(string[] args, ProgramRunType runType);

        /// <summary>
        /// Ok for a name ending in .NLE or .DF1 in any case, otherwise InvalidFileCollection.
        /// </summary>
        internal static ErrorStatus CheckValidReadFile(string path)
        {
            FileType fileType = GetFileTypeByExtension(Path.GetExtension(path));
            return (fileType == FileType.OldFileEventLogFile || fileType == FileType.NewFileFormat)
                ? ErrorStatus.Ok : ErrorStatus.InvalidFileCollection;
        }

        internal static FileType GetFileTypeByExtension(string extension)
        {
            if (oldFileExtension.Equals(extension, StringComparison.OrdinalIgnoreCase))
            {
                return FileType.OldFileEventLogFile;
            }
            if (newFileExtension.Equals(extension, StringComparison.OrdinalIgnoreCase))
            {
                return FileType.NewFileFormat;
            }
            if (writeFileExtension.Equals(extension, StringComparison.OrdinalIgnoreCase))
            {
                return FileType.WriteToFile;
            }
            return FileType.Invalid;
        }

        /// <summary>
        /// Takes the inputs of inputType in order, then one output file and an optional "tab" or
        /// "comma" after it. Returns InvalidFileCollection for any other argument, InvalidDelimiter
        /// for another word after the output file and InputFileNotFound for a missing input.
        /// </summary>
        protected ErrorStatus SortArguments(string[] args, FileType inputType, out string[] inputFiles)
        {
            int count = 0;
            while (count < args.Length && GetFileTypeByExtension(Path.GetExtension(args[count])) == inputType)
            {
                count++;
            }
            inputFiles = new string[count];
            Array.Copy(args, inputFiles, count);

            WriteToFile = null;
            Delimiter = Delimiter.Comma;
            if (count < args.Length)
            {
                if (GetFileTypeByExtension(Path.GetExtension(args[count])) != FileType.WriteToFile)
                {
                    return ErrorStatus.InvalidFileCollection;
                }
                WriteToFile = args[count];
            }
            if (count + 1 < args.Length)
            {
                if (args.Length > count + 2)
                {
                    return ErrorStatus.InvalidFileCollection;
                }
                if (args[count + 1].Equals("tab", StringComparison.OrdinalIgnoreCase))
                {
                    Delimiter = Delimiter.Tab;
                }
                else if (!args[count + 1].Equals("comma", StringComparison.OrdinalIgnoreCase))
                {
                    return ErrorStatus.InvalidDelimiter;
                }
            }

            foreach (string inputFile in inputFiles)
            {
                if (!File.Exists(inputFile))
                {
                    return ErrorStatus.InputFileNotFound;
                }
            }
            return ErrorStatus.Ok;
        }
    }
}
