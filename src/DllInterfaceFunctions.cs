/*
 * Gives a host integer-returning static entry points that load event files or raw bytes into the
 * shared EventRecordSet.GetInstance, merge several files into one, and then read the loaded
 * records, header and header values back. Loading and merging choose a FileCollection or a
 * compressor from the first file name's extension, and return an ErrorStatus cast to int.
 * CompressFilesAsync and LoadFilesAsync share one static CancellationTokenSource, replaced at the
 * start of each run, which Cancel or a cancelAfter timer trips. The readers use whatever the last
 * load left in the singleton, where record 0 holds the header, so a load has to come first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Event_File_Reader_9_2
{
    public static class DllInterfaceFunctions
    {
        /// <summary>
        /// GetIndexedRecord requires a buffer of exactly this length and fills slots 0 to 5.
        /// </summary>
        private const int numberOfFields = 6;
        /// <summary>
        /// Holds the source of the latest CompressFilesAsync or LoadFilesAsync run; Cancel trips
        /// this one, not any earlier run's.
        /// </summary>
        private static CancellationTokenSource Source;
        private static CancellationToken Token;
        /// <summary>
        /// Relayed by WriteFileIndex each time EventRecordSet raises FileLoaded, after a console
        /// line.
        /// </summary>
        public static event EventHandler<FileLoadedEventArgs> WriteFileLoaded;

        public static bool IsCanceled = false;
        /// <summary>
        /// CompressFiles sets this to false; the continuation on the merge task sets it to true,
        /// and the merge path also sets it on a normal finish.
        /// </summary>
        public static bool IsCompleted = false;

        public static int OneMillion()
        {
            return 1000000;
        }

        public static int Multiply(int a, int b)
        {
            return a * b;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "positive" gives "no"; a null argument throws
        /// at pos.Equals.
        /// </summary>
        public static string AreYouPositive(string pos)
        {
            if (pos.Equals("Positive"))
            {
                return "yes";
            }
            else
            {
                return "no";
            }
        }

        /// <summary>
        /// Starts the merge without awaiting it. A run that has already ended when the call
        /// returns, such as one refused before the merge starts, gives its result here or throws
        /// its exception; otherwise 0 is returned and the merge's own result is not returned here.
        /// Callers poll IsCompleted, which is reset first so a previous run's true is not read as
        /// this run's completion, and which turns true however the run ends.
        /// </summary>
        public static int CompressFiles(string[] fileNames, string writeToFile, int? cancelAfter = null, bool showUI = false)
        {
            IsCompleted = false;

            int errorCode = 0;
            // The async method runs synchronously up to its first await, so the extension check
            // and the four-character Substring run inside this call. An empty array, or an output
            // name shorter than four characters, therefore yields an already-faulted task, whose
            // exception GetResult below rethrows.
            var task = CompressFilesAsync(fileNames, writeToFile, cancelAfter, showUI);
            task.ContinueWith(t => IsCompleted = true, TaskContinuationOptions.ExecuteSynchronously);
            if (task.IsCompleted)
            {
                errorCode = task.GetAwaiter().GetResult();
            }

            return errorCode;
        }

        /// <summary>
        /// Takes one of two paths. Without showUI, FileCompressor.ProcessFiles runs on the thread
        /// pool and reports progress to the console. With showUI, EventsCompressor.CombineFiles is
        /// awaited. Either way the compressor's code is cast through ErrorStatus, and a
        /// cancellation becomes Canceled.
        /// </summary>
        private static async Task<int> CompressFilesAsync(string[] fileNames, string writeToFile, int? cancelAfter, bool showUI = false)
        {
            // The previous run's source is disposed and replaced, so a cancel or timer left over
            // from that run cannot stop this one.
            Source?.Dispose();
            Source = new CancellationTokenSource();
            Token = Source.Token;
            // A null or non-positive cancelAfter makes the lifted comparison false, so no timer is
            // set. The value is in seconds, so 30 becomes a 30000 ms timeout.
            if (cancelAfter > 0)
            {
                Source.CancelAfter(cancelAfter.Value * 1000);
            }

            ErrorCodeClass error = new ErrorCodeClass();

            // Only the first name's extension is checked; the other names are passed on without a
            // check here.
            FileType fileType = FileCollection.GetFileTypeByExtension(Path.GetExtension(fileNames[0]));

            if (fileType != FileType.NewFileFormat)
            {
                return (int)ErrorStatus.InvalidFileCollection;
            }

            int eventTypeLength = 4;
            string directoryName = Path.GetDirectoryName(writeToFile);
            string fileName = Path.GetFileName(writeToFile);
            // The first four characters of the output file name, for example "ABCD_all.DF1" gives
            // "ABCD". This and directoryName are used only on the showUI path.
            string eventType = fileName.Substring(0, eventTypeLength);

            if (!showUI)
            {
                // A negative value reports cancellation; any other value is treated as a
                // zero-based file index and printed one-based, so 0 prints "File 1 loaded".
                // Progress<int> raises the callback on the synchronization context captured here,
                // or on the thread pool if there is none.
                var progress = new Progress<int>(value =>
                {
                    if (value < 0)
                    {
                        Console.WriteLine("Canceled");
                    }
                    else
                    {
                        Console.WriteLine("File " + (value + 1) + " loaded");
                    }
                });
                
                try
                {
                    var fileCompressor = new FileCompressor(fileNames, writeToFile);
                    // Task.Run keeps the file processing off the calling thread, and the token is
                    // passed so ProcessFiles can observe a cancel.
                    var task = Task.Run(() => fileCompressor.ProcessFiles(progress, Token));
                    await task;
                    // The task has already finished after the await, so reading Result here does
                    // not block.
                    error.ErrorStatus = (ErrorStatus)task.Result;
                    IsCompleted = true;

                    fileCompressor = null;
                }
                catch (OperationCanceledException)
                {
                    // ErrorStatus.Canceled (-1) is not returned elsewhere in this method, so
                    // callers can tell a cancellation apart from the other codes.
                    return (int)ErrorStatus.Canceled;
                }

                return (int)error.ErrorStatus;
            }

            var events = new EventsCompressor();
            Task<int> combineTask;
            try
            {
                // Only OperationCanceledException is caught; any other exception faults the
                // returned task and reaches the caller through CompressFiles or the ContinueWith
                // task.
                combineTask = events.CombineFiles(fileNames, fileName, directoryName, eventType, Token);
                await combineTask;
                error.ErrorStatus = (ErrorStatus)combineTask.Result;
                IsCompleted = true;
                events = null;
            }
            catch (OperationCanceledException)
            {
                return (int)ErrorStatus.Canceled;
            }
            return (int)error.ErrorStatus;
        }

        /// <summary>
        /// Accepts only the exact, case-sensitive extension ".DF1". It parses the bytes into the
        /// shared record set and then sorts that set using a collection set up for this one file
        /// name. The code returned comes from ParseFileBytes, and the sort runs whatever that code
        /// is.
        /// </summary>
        public static int ParseBytes(byte[] byteData, string filename)
        {
            if (!Path.GetExtension(filename).Equals(".DF1"))
            {
                return (int)ErrorStatus.InvalidFileCollection;
            }

            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;

            // Get the FileCollection for this type of file:
            FileCollection fc = new NewFileCollection();

            // Passed by ref so the helper can swap fc for the collection type matching the
            // extension.
            InitializeFileCollection(ref fc, new string[] { filename });

            ErrorCodeClass error = eventRecordSet.ParseFileBytes(byteData, filename);

            eventRecordSet.SortEventsByTime(fc);

            return (int)error.ErrorStatus;
        }

        /// <summary>
        /// Chooses OldFileCollection or NewFileCollection from the first extension and sets it up
        /// in Dll mode. For any other type, it returns InvalidFileCollection and leaves fc as it
        /// was.
        /// </summary>
        private static int InitializeFileCollection(ref FileCollection fc, string[] filenames)
        {
            ErrorCodeClass error = new ErrorCodeClass();

            var fileType = FileCollection.GetFileTypeByExtension(Path.GetExtension(filenames[0]));
            if (fileType == FileType.OldFileEventLogFile)
            {
                fc = new OldFileCollection();
            }
            else if (fileType == FileType.NewFileFormat)
            {
                fc = new NewFileCollection();
            }
            else
            {
                return (int)ErrorStatus.InvalidFileCollection;
            }

            if (error.ErrorStatus != ErrorStatus.Ok)
            {
                return (int)error.ErrorStatus;
            }

            // The value SetUpFileCollection returns is the result of this helper, so Ok here means
            // the collection is ready to be read.
            error.ErrorStatus = (ErrorStatus)fc.SetUpFileCollection(filenames, ProgramRunType.Dll);

            return (int)error.ErrorStatus;
        }

        /// <summary>
        /// Called to load the files provided by String array. Extract events from the loaded files
        /// </summary>
        /// <param name="filenames"></param>
        /// <returns>ErrorStatus as an integer</returns>
        public static int LoadFiles(string[] filenames)
        {
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            // Removing the handler before adding it means repeated loads leave one subscription
            // rather than one per call, so each FileLoaded is reported once.
            eventRecordSet.FileLoaded -= EventRecordSet_FileLoaded;
            eventRecordSet.FileLoaded += EventRecordSet_FileLoaded;

            FileCollection fc = null;

            // On failure fc may still be null, so the early return keeps the type checks below
            // from running on it.
            int errorCode = InitializeFileCollection(ref fc, filenames);
            if (errorCode != (int)ErrorStatus.Ok)
            {
                return errorCode;
            }

            ErrorCodeClass error = new ErrorCodeClass();
            List<string> filesToRead;

            // Old-format collections list files in EventLogFiles; new-format ones build the read
            // list in FilesToRead.
            if (fc is OldFileCollection)
            {
                filesToRead = fc.EventLogFiles.ToList();
            }
            else
            {
                filesToRead = ((NewFileCollection)fc).FilesToRead;
            }

            // Token belongs to the last merge or background load, and may be canceled long after
            // it ended, so this load does not use it.
            error = eventRecordSet.ExtractEvents(filesToRead, error, CancellationToken.None);

            if (error.ErrorStatus != ErrorStatus.Ok)
            {
                return (int)error.ErrorStatus;
            }

            // Only new-format records are sorted by time; old-format records keep the order
            // ExtractEvents produced.
            if (fc is NewFileCollection)
            {
                eventRecordSet.SortEventsByTime(fc);
            }

            return (int)error.ErrorStatus;
        }

        /// <summary>
        /// The body contains no await, so it runs to the end on the caller's thread and returns a
        /// completed task. A cancel can therefore come only from the cancelAfter timer or from
        /// Cancel called on another thread.
        /// </summary>
        internal static async Task<int> LoadFilesAsync(string[] fileNames, int? cancelAfter = null)
        {
            Source?.Dispose();
            Source = new CancellationTokenSource();
            Token = Source.Token;
            if (cancelAfter > 0)
            {
                Source.CancelAfter(cancelAfter.Value * 1000);
            }

            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            eventRecordSet.FileLoaded -= EventRecordSet_FileLoaded;
            eventRecordSet.FileLoaded += EventRecordSet_FileLoaded;

            ErrorCodeClass error = new ErrorCodeClass();
            FileType fileType = FileCollection.GetFileTypeByExtension(Path.GetExtension(fileNames[0]));
            FileCollection fc;
            if (fileType == FileType.OldFileEventLogFile)
            {
                fc = new OldFileCollection();
            }
            else if (fileType == FileType.NewFileFormat)
            {
                fc = new NewFileCollection();
            }
            else
            {
                return (int)ErrorStatus.InvalidFileCollection;
            }

            // Unlike LoadFiles, the collection is built inline here so the run's own Token can be
            // given to ExtractEvents.
            error.ErrorStatus = (ErrorStatus)fc.SetUpFileCollection(fileNames, ProgramRunType.Dll);

            if (error.ErrorStatus != ErrorStatus.Ok)
            {
                return (int)error.ErrorStatus;
            }

            if (fc is OldFileCollection)
            {
                eventRecordSet.ExtractEvents(fc.EventLogFiles.ToList(), error, Token);
            }

            if (error.ErrorStatus != ErrorStatus.Ok)
            {
                return (int)error.ErrorStatus;
            }

            if (fc is NewFileCollection)
            {
                try
                {
                    // On a cancel, the early return skips SortEventsByTime, so the set is left
                    // unsorted.
                    error = eventRecordSet.ExtractEvents(((NewFileCollection)fc).FilesToRead, error, Token);
                }
                catch (OperationCanceledException)
                {
                    return (int)ErrorStatus.Canceled;
                }

                eventRecordSet.SortEventsByTime(fc);
            }

            return (int)error.ErrorStatus;
        }

        private static void Btn_Cancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Before any async run Source is null and this does nothing. Afterwards it cancels only
        /// the newest source, which LoadFiles never uses.
        /// </summary>
        public static void Cancel()
        {
            Source?.Cancel();
        }

        private static void EventRecordSet_FileLoaded(object sender, FileLoadedEventArgs e)
        {
            WriteFileIndex(sender, e);
        }

        /// <summary>
        /// The console line comes first, then the same sender and args are passed to
        /// WriteFileLoaded subscribers.
        /// </summary>
        private static void WriteFileIndex(object sender, FileLoadedEventArgs e)
        {
            Console.WriteLine("File " + e.number + " loaded");
            WriteFileLoaded?.Invoke(sender, e);
        }

        /// <summary>
        /// Gets the event record at (index + 1) because the first entry is just for header information.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="record"></param>
        /// <returns>Returns ErrorStatus as an int. 7 = Ouf or range error,</returns>
        public static int GetIndexedRecord(int index, string[] record)
        {
            int errorCode;

            if (record.Length != numberOfFields)
            {
                errorCode = (int)ErrorStatus.IncorrectBufferSize;
                return errorCode;
            }

            if (index < 0)
            {
                errorCode = (int)ErrorStatus.InvalidRecordRequest;
                return errorCode;
            }

            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            // Index Count - 1 would read one past the end after the +1 shift, so it is refused
            // like a negative index.
            if (index >= (eventRecordSet.EventRecords.Count - 1))
            {
                errorCode = (int)ErrorStatus.InvalidRecordRequest;
                return errorCode;
            }

            EventRecord eventRecord;
            try
            {
                eventRecord = eventRecordSet.EventRecords[index + 1];
            }
            // Just in case something's gone wrong through unloading or loading...
            catch (NullReferenceException)
            {
                errorCode = (int)ErrorStatus.ReferenceToUnloadedFile;
                return errorCode;
            }

            var decimalDelimiter = eventRecordSet.DecimalDelimiter;

            record[1] = eventRecord.EventType;
            record[2] = eventRecord.TimeStamp;

            // With Period, the culture-formatted numbers have ',' turned into '.', so 1234,5 under
            // a comma culture becomes "1234.5". SystemDefined keeps the current culture's text
            // as-is.
            if (decimalDelimiter == DecimalDelimiter.Period)
            {
                record[0] = eventRecord.EventNumber.ToString().Replace(',', '.');
                record[3] = eventRecord.TimeMsFromMidnight.ToString().Replace(',', '.');
            }
            else
            {
                record[0] = eventRecord.EventNumber.ToString();
                record[3] = eventRecord.TimeMsFromMidnight.ToString();
            }

            record[4] = eventRecord.TimeSource;
            record[5] = eventRecord.Details;

            errorCode = (int)ErrorStatus.Ok;
            return errorCode;
        }



        /// <summary>
        /// Unlike GetIndexedRecord, the index is used directly, so 0 is the header record. An
        /// out-of-range index returns 1 rather than an ErrorStatus and leaves msFromMidnight
        /// unchanged.
        /// </summary>
        public static int GetTimestampOfEvent(int recordIdx, ref double msFromMidnight)
        {
            var eventRecordSet = EventRecordSet.GetInstance;

            if (recordIdx >= eventRecordSet.EventRecords.Count || recordIdx < 0)
            {
                return 1;
            }

            var eventRecord = eventRecordSet.EventRecords[recordIdx];
            msFromMidnight = eventRecord.TimeMsFromMidnight;

            return 0;
        }

        /// <summary>
        /// Writes into the caller's array by fixed slots and returns GetNumberOfRecords's code. In
        /// the old format it writes (code, value) pairs from slot 0: 1 for file index, 3 for
        /// sampling period, 4 for ADC resolution. In the new format it writes header values
        /// straight into slots 1 to 17, so the array needs at least 18 entries; slot 0 is not
        /// written. The old-format codes match the new-format slot numbers.
        /// </summary>
        public static int GetFileEventValues(ref float[] values)
        {
            int errorCode = 0;
            int numbersOfEvents = 0;
            // numbersOfEvents is Count - 1, the index of the last record, which the scans below
            // include.
            errorCode = GetNumberOfRecords(ref numbersOfEvents);

            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            if (eventRecordSet.FileFormat == FileType.OldFileEventLogFile)
            {
                int valuesIdx = 0;

                // find the new file format index
                for (int i = 0; i <= numbersOfEvents; i++)
                {
                    EventRecord row = eventRecordSet.EventRecords[i];

                    // Only the first NewFileRecord row is used, because of the break. If none is
                    // found, the header pairs start at slot 0 instead of 2.
                    if (row.EventTypeLogRecord == LogRecordFormats.NewFileRecord)
                    {
                        values[valuesIdx] = 1;      // hardcoded data type

                        // the file index is stored in the details hopefully in the form "File Index = 1;"
                        float val = GetValueFromString(row.Details);
                        values[valuesIdx + 1] = val;
                        valuesIdx += 2;
                        break;
                    }
                }

                // Old-format settings come from record 0's header. For example, " Sampling Period
                // = 20; ADC Resolution = 16;" following file index 2 yields [1, 2, 3, 20, 4, 16].
                string[] entries = eventRecordSet.EventRecords[0].Header.Split(';');
                foreach (var entry in entries)
                {
                    // Skips the empty piece after a trailing ';' and any piece of a single
                    // character.
                    if (entry.Length <= 1)
                    {
                        continue;
                    }
                    string trimmedEntry = entry;
                    if (trimmedEntry[0].Equals(' '))
                    {
                        trimmedEntry = trimmedEntry.TrimStart();
                    }
                    string partOne = trimmedEntry.Split('=')[0].TrimEnd();
                    string partTwo = trimmedEntry.Split('=')[1].TrimStart();

                    if (partOne.Equals("Sampling Period", StringComparison.InvariantCultureIgnoreCase))
                    {
                        values[valuesIdx] = 3;
                    }
                    else if (partOne.Equals("ADC Resolution", StringComparison.InvariantCultureIgnoreCase))
                    {
                        values[valuesIdx] = 4;
                    }
                    else 
                    {
                        continue;
                    }
                    float val = GetValueFromString(partTwo);
                    values[valuesIdx + 1] = val;
                    valuesIdx += 2;
                }
            }
            else if (eventRecordSet.FileFormat == FileType.NewFileFormat)
            {
                // If no row is a NewFileRecord, row ends as the last record scanned. The while
                // loop then does not run, headerFull stays empty and no slot is written.
                EventRecord row = eventRecordSet.EventRecords[0];
                int j = 0;
                // get the row that contains the file index
                for (int i = 0; i <= numbersOfEvents; i++)
                {
                    row = eventRecordSet.EventRecords[i];
                    if (row.EventTypeLogRecord == LogRecordFormats.NewFileRecord)
                    {
                        j = i;
                        break;
                    }
                }
                // the file information is continued on following rows in the event record
                string headerFull = "";
                // Details of consecutive NewFileRecord rows are joined with no separator, so an
                // entry split across two rows is rejoined. Gathering stops at the first row of
                // another type or at the end of the list.
                while (row.EventTypeLogRecord == LogRecordFormats.NewFileRecord)
                {
                    headerFull += row.Details;
                    j++;
                    if (j >= eventRecordSet.EventRecords.Count)
                    {
                        break;
                    }
                    row = eventRecordSet.EventRecords[j];
                }

                // split the header
                var entries = headerFull.Split(';');
                foreach (var entry in entries)
                {
                    if (entry.Trim().Length < 1)
                    {
                        continue;
                    }
                    string trimmedEntry = entry.Trim();
                    string partOne = trimmedEntry.Split('=')[0].TrimEnd();
                    string partTwo = trimmedEntry.Split('=')[1].TrimStart();

                    // we are not interested in these parameters for now, but if needed, we can change this check
                    if (partOne.Equals("Logger type"))
                    {
                        continue;
                    }
                    else if (partOne.Equals("Date"))
                    {
                        // The value is split on '/' in day/month/year order, the same order
                        // ConvertDate produces, and stored as year in 15, month in 16 and day in
                        // 17.
                        var valStrings = partTwo.Split('/');
                        ParseValue(17, valStrings[0], ref values); // day
                        ParseValue(16, valStrings[1], ref values); // month
                        ParseValue(15, valStrings[2], ref values); // year
                        continue;
                    }
                    else if (partOne.Equals("File index", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(1, partTwo, ref values);
                    }
                    else if (partOne.Equals("Number of channels", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(2, partTwo, ref values);
                    }
                    else if (partOne.Equals("Sampling Period", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(3, partTwo, ref values);
                    }
                    else if (partOne.Equals("ADC Resolution", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(4, partTwo, ref values);
                    }
                    else if (partOne.Equals("High pass filter", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(5, partTwo, ref values);
                    }
                    else if (partOne.Equals("Low pass filter", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(6, partTwo, ref values);
                    }
                    else if (partOne.Equals("Neural data signed", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The whole entry is searched case-sensitively for "true", so "True"
                        // stores 0.
                        bool isTrue = entry.Contains("true");
                        if (isTrue)
                        {
                            values[7] = 1;      // hard coded bool as float to int
                        }
                        else
                        {
                            values[7] = 0;
                        }
                    }
                    else if (partOne.Equals("Number of neural bits", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(8, partTwo, ref values);
                    }
                    else if (partOne.Equals("Audio Sampling rate", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(9, partTwo, ref values);
                    }
                    else if (partOne.Equals("Audio gain", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(10, partTwo, ref values);
                    }
                    else if (partOne.Equals("Audio data signed", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // As for neural data, only a lowercase "true" anywhere in the entry gives
                        // 1.
                        bool isTrue = entry.Contains("true");
                        if (isTrue)
                        {
                            values[11] = 1;     // hard coded bool as float to int
                        }
                        else
                        {
                            values[11] = 0;
                        }
                    }
                    else if (partOne.Equals("Number of audio bits", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(12, partTwo, ref values);
                    }
                    else if (partOne.Equals("Accelerometer Range", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(13, partTwo, ref values);
                    }
                    else if (partOne.Equals("Gyroscope Range", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ParseValue(14, partTwo, ref values);
                    }
                }
            }
            return errorCode;
        }

        /// <summary>
        /// Takes the first unsigned number in the text, so a sign is dropped: "-3 dB" gives 3. With
        /// no digits the match is empty, TryParse fails and the slot gets -123456789 as a marker.
        /// The match has a period decimal, so TryParse uses the invariant culture.
        /// </summary>
        private static void ParseValue(int index, string val, ref float[] values)
        {
            var m = System.Text.RegularExpressions.Regex.Match(val, @"\d+(\.\d+)?");
            float number = 0;
            var success = float.TryParse(m.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
            if (success)
            {
                values[index] = number;     // hard coded as string to float
            }
            else
            {
                values[index] = -123456789.0f;   // something strange happened
            }
        }

        /// <summary>
        /// Unlike ParseValue, a sign is kept, for example "File Index = 1;" gives 1 and "-2.5"
        /// gives -2.5. With no number it returns 0, which cannot be told apart from a real 0.
        /// The match has a period decimal, so Convert.ToSingle uses the invariant culture.
        /// </summary>
        internal static float GetValueFromString(string val)
        {
            float value = 0;
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(val, @"([-+]?[0-9]*\.?[0-9]+)");

            if (m.Success)
            {
                value = Convert.ToSingle(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// header is set to null first, so a failed read leaves null rather than the caller's old
        /// string. Only a NullReferenceException is turned into ReferenceToUnloadedFile.
        /// </summary>
        public static int GetHeader(ref string header)
        {
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            header = null;

            try
            {
                header = eventRecordSet.EventRecords[0].Header;
            }
            // Just in case something's gone wrong through unloading or loading...
            catch (NullReferenceException)
            {
                return (int)ErrorStatus.ReferenceToUnloadedFile;
            }

            return (int)ErrorStatus.Ok;
        }

        /// <summary>
        /// 0 selects Period and 1 selects SystemDefined. Any other value returns InvalidDelimiter
        /// and leaves the setting unchanged. The setting affects only how GetIndexedRecord formats
        /// numbers.
        /// </summary>
        public static int ModifyDecimalDelimiter(int decimalDelimiter)
        {
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;

            switch (decimalDelimiter)
            {
                case 0:
                    {
                        eventRecordSet.DecimalDelimiter = DecimalDelimiter.Period;
                        break;
                    }
                case 1:
                    {
                        eventRecordSet.DecimalDelimiter = DecimalDelimiter.SystemDefined;
                        break;
                    }
                default:
                    return (int)ErrorStatus.InvalidDelimiter;
            }
            return (int)ErrorStatus.Ok;
        }

        public static string GetErrorAsString(int error)
        {
            // Any int is cast, including values that match no ErrorStatus member; the message for
            // those depends on GetErrorMessage.
            return ErrorCodeClass.GetErrorMessage((ErrorStatus)error);
        }

        public static int GetNumberOfRecords(ref int numRecords)
        {
            int errorCode;
            // We need to subtract the count by one, as there there will be a mismatch of indices due to the active index
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;

            try
            {
                // Excludes the header record, so 5 records give 4, and GetIndexedRecord then
                // accepts indexes 0 to 3. An empty list gives -1. On a NullReferenceException,
                // numRecords keeps the caller's value.
                numRecords = eventRecordSet.EventRecords.Count - 1;
                errorCode = (int)ErrorStatus.Ok;
            }
            catch (NullReferenceException)
            {
                errorCode = (int)ErrorStatus.ReferenceToUnloadedFile;
            }

            return errorCode;
        }
    }
}
