/*
 * The entry point either opens the main window or runs a command-line export to a delimited file.
 * Main checks the extension of the first argument, picks the old or new file collection by that
 * extension, and hands the whole argument array to SetUpFileCollection. The argument count (old
 * format) or a write target (new format) then decides between the window and ProcessFiles.
 * ProcessFiles extracts events, reads Settings.ini from the program folder, offering to create a
 * default one, and writes the file through CSVWriter. Most failure paths return a nonzero status
 * as the process exit code.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    public static class Program
    {
        /// <summary>
        /// This holds only the file name: ProcessFiles looks for it beside the executable, while
        /// Form1 receives the bare name.
        /// </summary>
        private const string settingsFileName = "Settings.ini";

        /// <summary>
        /// Windows Forms requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            int numberOfArgsInCommandLine = args.Length;
            int statusOfExit= 0;
            // With no arguments, the window opens with no file loaded and the exit code is 0.
            if (numberOfArgsInCommandLine < 1)
            {
                Application.Run(new Form1(settingsFileName, null));
            }
            else
            {
                // The enum result doubles as the exit code, so any nonzero value ends the run
                // before any file is opened.
                statusOfExit = (int)FileCollection.CheckValidReadFile(args[0]);
                if (statusOfExit != 0)
                {
                    Console.WriteLine("Error: The file you wish to view does not have a valid extension (.NLE or .DF1)");
                    return statusOfExit;
                }

                string extension = Path.GetExtension(args[0]);
                FileType fileType = FileCollection.GetFileTypeByExtension(extension);
                
                FileCollection fileCollection;
                switch (fileType)
                {
                    // assumes directory will only contain files of the same file type
                    case FileType.OldFileEventLogFile:
                        fileCollection = new OldFileCollection();
                        statusOfExit = fileCollection.SetUpFileCollection(args, ProgramRunType.CommandLine);
                        if (statusOfExit != 0)
                        {
                            return statusOfExit;
                        }

                        // A single argument means viewing the files in the window; any extra
                        // argument sends them straight to ProcessFiles.
                        if (numberOfArgsInCommandLine == 1)
                        {
                            Application.Run(new Form1(settingsFileName, fileCollection.EventLogFiles));
                        }
                        else
                        {
                            statusOfExit = ProcessFiles(fileCollection);
                        }
                        break;

                    case FileType.NewFileFormat:
                        fileCollection = new NewFileCollection();
                        statusOfExit = fileCollection.SetUpFileCollection(args, ProgramRunType.CommandLine);
                        if (statusOfExit != 0)
                        {
                            return statusOfExit;
                        }

                        // New format files open in the window unless SetUpFileCollection found a
                        // write target among the arguments.
                        if (fileCollection.WriteToFile == null)
                        {
                            Application.Run(new Form1(settingsFileName, ((NewFileCollection) fileCollection).FilesToRead.ToArray()));
                        }
                        else
                        {
                            statusOfExit = ProcessFiles(fileCollection);
                        }
                        break;
                    default:
                        Console.WriteLine("Error: The file collection you wish to view is invalid.");
                        return statusOfExit;
                }
            }

            return statusOfExit;
        }

        /// <summary>
        /// Returns 0 when the user declines to create settings or to overwrite, or when no write
        /// target was set; otherwise it returns the numeric ErrorStatus.
        /// </summary>
        private static int ProcessFiles(FileCollection fileCollection)
        {
            var errorCodeClass = new ErrorCodeClass();
            string settingsFile = Path.Combine(Application.StartupPath, settingsFileName);
            // The set returned here is the one that ExtractEvents fills and that SetWarningsInfo
            // and CSVWriter later read.
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;

            // Old format events are extracted in collection order with no sort step, while new
            // format events go through SortEventsByTime after extraction.
            if (fileCollection is OldFileCollection)
            {
                eventRecordSet.ExtractEvents(fileCollection.EventLogFiles.ToList(), errorCodeClass);
            }
            else if (fileCollection is NewFileCollection)
            {
                eventRecordSet.ExtractEvents(((NewFileCollection)fileCollection).FilesToRead, errorCodeClass);
                eventRecordSet.SortEventsByTime(fileCollection);
            }
            else
            {
                errorCodeClass.ErrorStatus = ErrorStatus.InvalidFileCollection;
            }

            // A parse failure is checked before the settings are touched, so it exits with its own
            // code.
            if (errorCodeClass.ErrorStatus != ErrorStatus.Ok)
            {
                Console.WriteLine("Error: Failed to parse file.");
                return (int) errorCodeClass.ErrorStatus;
            }
            
            var eventDisplaySettings = new EventDisplaySettings();
            // When the settings file is missing, y creates a default file and continues, and n
            // ends with exit code 0 and no output file.
            if (!File.Exists(settingsFile))
            {
                string question = "Warning: Cannot finding Settings.ini file. Create default file? y/n";
                string response = "No settings file created. CSV file not created.";
                bool userAnswer = AskUserInput(question, response);
                if (userAnswer)
                {
                    eventDisplaySettings.CreateDefaultSettingsFile(settingsFile);
                }
                else return 0;
            }
            
            // A default file created just above is read back through the same call as an existing
            // one.
            var settingsSuccessfullyRead = eventDisplaySettings.ReadSettingsFromFile(settingsFile);

            if (!settingsSuccessfullyRead)
            {
                errorCodeClass.ErrorStatus = ErrorStatus.CorruptedSettingsFile;
                Console.WriteLine("Error: Settings.ini file is corrupted.");
                return (int)errorCodeClass.ErrorStatus;
            }

            // Called on the loaded settings with the extracted records, before any row is filtered
            // for writing.
            eventDisplaySettings.SetWarningsInfo(eventRecordSet.EventRecords);
            if (fileCollection.WriteToFile != null)
            {
                Console.WriteLine("Your chosen write to file is {0}", fileCollection.WriteToFile);
                bool fileExists = File.Exists(fileCollection.WriteToFile);
                var delimiter = fileCollection.Delimiter;
                // An existing file is overwritten only after a y answer; n falls through to the
                // final return of 0 without writing.
                if (fileExists)
                {
                    string question = "Warning: File already exists. Are you sure you want to overwrite it? y/n";
                    string response = "File not written.";
                    bool userAnswer = AskUserInput(question, response);
                    if (userAnswer)
                    {
                        Console.WriteLine("File to write to is {0}", fileCollection.WriteToFile);
                        CSVWriter.WriteToCSVFile(fileCollection.WriteToFile, eventRecordSet.EventRecords,
                            eventDisplaySettings, ProgramRunType.CommandLine, errorCodeClass, delimiter);
                        if (errorCodeClass.ErrorStatus == ErrorStatus.Ok)
                        {
                            Console.WriteLine("File written successfully.");
                        }
                        else if (errorCodeClass.ErrorStatus == ErrorStatus.FailedToWriteToCSV)
                        {
                            Console.WriteLine("Failed to write file to CSV.");
                        }

                        return (int)errorCodeClass.ErrorStatus;
                    }
                }
                else
                {
                    CSVWriter.WriteToCSVFile(fileCollection.WriteToFile, eventRecordSet.EventRecords,
                        eventDisplaySettings, ProgramRunType.CommandLine, errorCodeClass, delimiter);
                    if (errorCodeClass.ErrorStatus == ErrorStatus.Ok)
                    {
                        Console.WriteLine("File written successfully.");
                    }
                    else if (errorCodeClass.ErrorStatus == ErrorStatus.FailedToWriteToCSV)
                    {
                        Console.WriteLine("Failed to write file to CSV.");
                    }
                    return (int)errorCodeClass.ErrorStatus;
                }
            }

            // Reached when no write target was given or when the overwrite was declined.
            return 0;
        }


        /// <summary>
        /// AskUserInput - Ask questionForUser until the user answers y or n. If user chooses n, display message responseMessage
        /// </summary>
        /// <param name="questionForUser">string: the question to ask the user</param>
        /// <param name="responseMessage">string: the message to be displayed if the answer is no</param>
        private static bool AskUserInput(string questionForUser, string responseMessage)
        {
            bool invalidUserInput;
            string userInput;
            do
            {
                Console.WriteLine(questionForUser);
                // The end of the input (null) counts as n, since no answer can follow it.
                userInput = Console.ReadLine() ?? "n";
                // Matching is exact and case-sensitive, so Y, yes or a trailing space repeats the
                // question.
                invalidUserInput = !userInput.Equals("y") && !userInput.Equals("n");
            } while (invalidUserInput);

            if (userInput.Equals("n"))
            {
                Console.WriteLine(responseMessage);
                return false;
            }
            return true;
        }
    }
}
