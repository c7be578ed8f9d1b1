/*
 * Exposes event-log loading, compression and record queries to COM clients through a ComVisible
 * Form subclass whose public methods return ErrorStatus values as int. A caller runs Initialize to
 * bind the shared EventRecordSet and clear its finished flag, then calls LoadFiles or
 * CompressFiles. Multi-file loads and compression run on the thread pool, report one-based file
 * numbers through WriteFileLoaded, and can be stopped with Cancel. Completion is seen by polling
 * IsTaskFinished or isTaskRunning. After that, GetIndexedRecord, GetHeader, GetNumberOfRecords and
 * GetFileEventValues read the records from that same shared set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Timers;




namespace Event_File_Reader_9_2
{
    /// <summary>
    /// ComVisible lets a COM client create this class and call its public members, which return
    /// ints, strings or arrays, with statuses given as ErrorStatus values cast to int.
    /// </summary>
    [ComVisible(true)]
    public class EFRMatlabFunctions : Form
    {
        System.Timers.Timer Timer;
        public delegate void InvokeDelegate();
        /// <summary>
        /// One-based number of the last file reported by a progress callback; WriteFileIndex
        /// re-sends this value.
        /// </summary>
        int FileIndex;
        /// <summary>
        /// Shared EventRecordSet singleton, set by Initialize and again by GetNumberOfRecords.
        /// LoadFiles and IsTaskFinished dereference it, so one of those must run before them.
        /// </summary>
        internal EventRecordSet eventRecordSet;
        /// <summary>
        /// Replaced on each CompressFiles call and each multi-file load, so Cancel reaches only the
        /// most recently started operation; Token is copied from it at the same moment and is what
        /// the background work observes.
        /// </summary>
        private CancellationTokenSource Source;
        private CancellationToken Token;
        public bool isTaskFinished = false;
        /// <summary>
        /// True from the start of LoadFiles or CompressFiles until the work ends, including every
        /// early error return; in the background cases it is cleared in a finally block once the
        /// task completes.
        /// </summary>
        public bool isTaskRunning = false;

        /// <summary>
        /// When raised from a Progress&lt;int&gt; callback, this runs on the SynchronizationContext
        /// captured where that Progress was built, or on the thread pool if there was none.
        /// </summary>
        public event EventHandler<FileLoadedEventArgs> WriteFileLoaded;
        /// <summary>
        /// Raised only by WriteTest.
        /// </summary>
        public event EventHandler<FileLoadedEventArgs> tempSum;


        public int OneMillion()
        {
            return 1000000;
        }

        public int Multiply(int a, int b)
        {
            return (a * b);
        }

        /// <summary>
        /// Exact, case-sensitive match: "positive" or any other text gives "no", and a null
        /// argument throws NullReferenceException from Equals.
        /// </summary>
        public string AreYouPositive(string pos)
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
        /// Raises tempSum synchronously at each multiple of one million, so nine events carry
        /// 1,000,000 up to 9,000,000; the loop stops before 10,000,000 is reached.
        /// </summary>
        public void WriteTest()
        {
            int sum = 0;
            for (int i = 1; i < 10 * 1000 * 1000; i++)
            {
                sum += i;

                // update progress bar every million
                if (i % (1000 * 1000) == 0)
                {
                    tempSum?.Invoke(this, new FileLoadedEventArgs(i));
                }
            }

        }


        /// <summary>
        /// Must run before LoadFiles and IsTaskFinished, which dereference eventRecordSet; clearing
        /// the flag makes IsTaskFinished report 0 until the next load completes.
        /// </summary>
        public void Initialize()
        {
            eventRecordSet = EventRecordSet.GetInstance;
            eventRecordSet.isFinishedProcessing = false;
        }

        /// <summary>
        /// Does nothing when no operation has yet created a token source; otherwise it signals the
        /// token that the latest extraction or compression was given.
        /// </summary>
        public void Cancel()
        {
            Source?.Cancel();

        }

        /// <summary>
        /// Maps the shared finished flag to 1 or 0 so a COM caller can poll it as an int.
        /// </summary>
        public int IsTaskFinished()
        {
            if (eventRecordSet.isFinishedProcessing)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Only the first file's extension is checked, and only the new format is accepted.
        /// Compression then starts in the background and Ok is returned at once, so the
        /// compressor's own result never reaches the caller. An empty fileNames array throws
        /// IndexOutOfRangeException at fileNames[0].
        /// </summary>
        public int CompressFiles(string[] fileNames, string writeToFile)
        {
            isTaskRunning = true;

            // The fresh source is made before validation, so even a rejected call replaces the
            // source that Cancel would signal.
            Source = new CancellationTokenSource();
            Token = Source.Token;

            FileType fType = FileCollection.GetFileTypeByExtension(Path.GetExtension(fileNames[0]));

            if (fType != FileType.NewFileFormat)
            {
                isTaskRunning = false;
                return (int)ErrorStatus.InvalidFileCollection;
            }

            

            // The reported index is zero-based; index 0 becomes FileIndex 1 before the event is
            // raised.
            Progress<int> p = new Progress<int>((index) =>
            {

                FileIndex = index + 1;
                WriteFileLoaded?.Invoke(this, new FileLoadedEventArgs(FileIndex));
            });

            // Not awaited: CompressFilesAsync runs until its first await and then returns, so Ok
            // is returned while ProcessFiles is still running on the thread pool.
            CompressFilesAsync(fileNames, writeToFile, p);
            return (int)ErrorStatus.Ok;
        }
        

        /// <summary>
        /// Runs ProcessFiles on the thread pool with the current Token and returns its int result.
        /// An exception from ProcessFiles comes out of the await after isTaskRunning has been
        /// cleared.
        /// </summary>
        internal async Task<int> CompressFilesAsync(string[] fileNames, string writeToFile, Progress<int> progress)
        {
            
            FileCompressor fc = new FileCompressor(fileNames, writeToFile);
            Task<int> fCompressorTask = Task.Run(() => fc.ProcessFiles(progress, Token));
            try
            {
                await fCompressorTask;
            }
            finally
            {
                // Runs after the await, possibly on the captured context, also when ProcessFiles
                // throws.
                isTaskRunning = false;
            }

            // Result does not block here because the await above has already seen the task
            // complete.
            return fCompressorTask.Result;
        }

        /// <summary>
        /// Returns 3 for an unknown extension, a SetUpFileCollection error code, or the status of
        /// reading an old-format or single new-format file. A multi-file load returns Ok while it
        /// is still running in the background.
        /// </summary>
        public int LoadFiles(string[] fileNames)                              
        {

            // Set before any check, so every return path below clears it again.
            isTaskRunning = true;

            ErrorCodeClass error = new ErrorCodeClass(); // Error class object has an error field, which is set to Ok by default

            FileCollection fileCollection;

            // The first file's extension picks the collection type for the whole array; an empty
            // array throws at fileNames[0].
            FileType fType = FileCollection.GetFileTypeByExtension(Path.GetExtension(fileNames[0]));

            if (fType == FileType.OldFileEventLogFile)
            {
                fileCollection = new OldFileCollection();
            }
            else if (fType == FileType.NewFileFormat)
            {
                fileCollection = new NewFileCollection();
            }
            else
            {
                isTaskRunning = false;
                return (int)ErrorStatus.InvalidFileCollection;
            }

            // SetUpFileCollection returns an int that is cast to ErrorStatus; any non-Ok value is
            // handed back to the caller unchanged.
            error.ErrorStatus = (ErrorStatus)fileCollection.SetUpFileCollection(fileNames, ProgramRunType.Dll);
            if (error.ErrorStatus != ErrorStatus.Ok)
            {
                isTaskRunning = false;
                return (int)error.ErrorStatus;
            }

            if (fileCollection is OldFileCollection)
            {
                // Old-format files are read synchronously on the caller's thread; ExtractEvents
                // records failures in error, and that status is returned below.
                eventRecordSet.ExtractEvents(fileCollection.EventLogFiles.ToList(), error);
                // SortEventsByTime sets the finished flag for new-format files; this one is set
                // here so that a poll of IsTaskFinished ends.
                eventRecordSet.isFinishedProcessing = true;
                isTaskRunning = false;
                return (int)error.ErrorStatus;
            }
            else if (fileCollection is NewFileCollection)
            {
                // Only loads of more than one new-format file go to the background with progress
                // reporting; a single file is read and sorted inline.
                if (fileNames.Length > 1)
                {
                    Progress<int> progress = new Progress<int>((index) =>
                    {

                        FileIndex = index + 1;
                        WriteFileLoaded?.Invoke(this, new FileLoadedEventArgs(FileIndex));
                    });

                    // Not awaited; the background task's error code is not returned. A failed or
                    // canceled load is not sorted, so IsTaskFinished stays 0 once isTaskRunning
                    // turns false.
                    ExtractEventsAsync(fileCollection, error, progress);
                }
                else
                {

                    // The returned ErrorCodeClass carries the result, and sorting runs whether or
                    // not that status is Ok.
                    ErrorCodeClass er = eventRecordSet.ExtractEvents(((NewFileCollection)fileCollection).FilesToRead, error);
                    eventRecordSet.SortEventsByTime(fileCollection);
                    isTaskRunning = false;
                    return (int)er.ErrorStatus;
                }
            }

            // Reached only by the background branch, so Ok here means the load was started, not
            // that it finished.
            return (int)ErrorStatus.Ok;            
        }

        /// <summary>
        /// Creates a new token source so that Cancel targets this load, then runs
        /// DoBackgroundEventWork on the thread pool and yields its status to whoever awaits the
        /// task.
        /// </summary>
        internal async Task<int> ExtractEventsAsync(FileCollection fc, ErrorCodeClass error, Progress<int> progress)
        {
            Source = new CancellationTokenSource();
            Token = Source.Token;
            ErrorCodeClass er;
            try
            {
                // DoBackgroundEventWork reads the Token field rather than its token parameter;
                // both hold the same token unless another load or compression replaces the field
                // in the meantime.
                er = await Task.Run(() => DoBackgroundEventWork(Source, Token, error, fc, progress));
            }
            finally
            {
                // Also when the work throws, so that isTaskRunning shows the load has ended.
                isTaskRunning = false;
            }

            return (int)er.ErrorStatus;

        }
        private ErrorCodeClass DoBackgroundEventWork(CancellationTokenSource source, CancellationToken token, ErrorCodeClass error, FileCollection fc, Progress<int> progress)
        {
            ErrorCodeClass er = eventRecordSet.ExtractEvents(((NewFileCollection)fc).FilesToRead, error, Token, progress);
            // Sorting runs after extraction finishes, on the same worker thread, so records can
            // only be read once both are done. A failed extraction left the earlier records in
            // place, which are not sorted or reported finished as if they were this set.
            if (er.ErrorStatus == ErrorStatus.Ok)
            {
                eventRecordSet.SortEventsByTime(fc);
            }
            return er;
        }

        /// <summary>
        /// Re-sends the current FileIndex, so a listener sees the latest file number again without
        /// a new progress report.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Update progress bar.
            WriteFileIndex();
        }

        private void WriteFileIndex()
        {
            WriteFileLoaded?.Invoke(this, new FileLoadedEventArgs(FileIndex));
        }


        /// <summary>
        /// Maps a zero-based request to EventRecords[index + 1], because record 0 is the one
        /// GetHeader reads; valid indexes run from 0 to Count - 2, matching GetNumberOfRecords.
        /// With 5 records, index 3 returns record 4 and index 4 throws. The fields come in the
        /// order number, type, timestamp, ms from midnight, time source, details.
        /// </summary>
        public string[] GetIndexedRecord(int index)
        {

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("Invalid request. The index of the requested record must be greater than or equal to 0.");
            }

            else if (index >= eventRecordSet.EventRecords.Count - 1)
            {
                throw new ArgumentOutOfRangeException("Invalid request. The index of the requested record exceeds the size of the event file.");
            }

            EventRecord eventRecord;

            try
            {
                eventRecord = eventRecordSet.EventRecords[index + 1];
            }
            catch (NullReferenceException)
            {
                throw new NullReferenceException("Invalid request. You must load in a file before requesting a record.");
            }
            string[] output = new string[6] {
                    eventRecord.EventNumber.ToString(),
                    eventRecord.EventType,
                    eventRecord.TimeStamp,
                    eventRecord.TimeMsFromMidnight.ToString(),
                    eventRecord.TimeSource,
                    eventRecord.Details
                };

            // With Period chosen, a comma produced by culture formatting in the two number fields
            // becomes a period, e.g. "1234,5" becomes "1234.5"; the text fields are left as they
            // are.
            if (eventRecordSet.DecimalDelimiter == DecimalDelimiter.Period)
            {
                output[0] = output[0].Replace(',','.');
                output[3] = output[3].Replace(',', '.');
            }
            return output;
        }

            
        /// <summary>
        /// Returns 100 floats as (code, value) pairs packed from index 0, with unused slots left 0.
        /// Codes 1 to 14 name parameters, e.g. 1 the file index, 3 the sampling period and 4 the
        /// ADC resolution. Each value comes from DllInterfaceFunctions.GetValueFromString, and
        /// which codes appear depends on the FileFormat of the loaded set.
        /// </summary>
        public float[] GetFileEventValues()
        {
            float[] output = new float[100];
            int numberOfRecords = GetNumberOfRecords();
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;

            if (eventRecordSet.FileFormat == FileType.OldFileEventLogFile)
            {
                int j = 0;
                string[] headerEntries;
                // numberOfRecords is Count - 1, so i covers every record including record 0; the
                // break keeps only the first NewFileRecord, stored as code 1.
                for (int i = 0; i <= numberOfRecords; i++)
                {
                    EventRecord eRecord = eventRecordSet.EventRecords[i];
                    if (eRecord.EventTypeLogRecord == LogRecordFormats.NewFileRecord)
                    {
                        output[j] = 1;
                        float val = DllInterfaceFunctions.GetValueFromString(eRecord.Details);
                        output[j + 1] = val;
                        j = j + 2;
                        break;
                    }
                }
                // Record 0's Header is split on ';' into "name = value" entries. Only sampling
                // period (code 3) and ADC resolution (code 4) are kept, placed after the code-1
                // pair when one was found.
                headerEntries = eventRecordSet.EventRecords[0].Header.Split(new char[] { ';' });
                for (int n = 0; n < headerEntries.Length; n++)
                {
                    string compareString = headerEntries[n];
                    // Entries of zero or one character are skipped; a longer entry without '='
                    // throws IndexOutOfRangeException at Split('=')[1].
                    if (compareString.Length <= 1)
                    {
                        continue;
                    }
                    if (compareString[0].Equals(' '))
                    {
                        compareString = compareString.TrimStart();
                    }
                    // The name is the text before the first '=', and the value is the text between
                    // the first and second '='.
                    string paramName = compareString.Split('=')[0].TrimEnd();
                    string valString = compareString.Split('=')[1].TrimStart();
                    if (paramName.Equals("Sampling Period", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[j] = 3;
                    }
                    else if (paramName.Equals("ADC Resolution", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[j] = 4;
                    }
                    else
                    {
                        continue;
                    }

                    float val = DllInterfaceFunctions.GetValueFromString(valString);
                    output[j + 1] = val;
                    j = j + 2;
                }
            }
            else if (eventRecordSet.FileFormat == FileType.NewFileFormat)
            {

                
                // Finds the first NewFileRecord. Its details and those of each NewFileRecord
                // directly after it are concatenated, stopping at the first other record type or
                // at the end of the list.
                EventRecord eRecord = eventRecordSet.EventRecords[0];
                int k = 0;
                for (int i = 0; i <= numberOfRecords; i++)
                {
                    eRecord = eventRecordSet.EventRecords[i];
                    if (eRecord.EventTypeLogRecord == LogRecordFormats.NewFileRecord)
                    {
                        k = i;
                        break;
                    }
                }

                string condensedString = "";
                while (true)
                {
                    if (eRecord.EventTypeLogRecord != LogRecordFormats.NewFileRecord)
                    {
                        break;
                    }
                    condensedString += eRecord.Details;
                    k++;
                    if (k >= eventRecordSet.EventRecords.Count)
                    {
                        break;
                    }
                    eRecord = eventRecordSet.EventRecords[k];
                }

                // For example, " Sampling Period = 50" is trimmed to "Sampling Period = 50", which
                // gives name "Sampling Period", code 3 at output[l] and the parsed value at
                // output[l + 1].
                string[] entries = condensedString.Split(new char[] { ';' });
                int l = 0;

                for (int n = 0; n < entries.Length; n++)
                {
                    string compareString = entries[n];
                    // Only blank entries are skipped here; Date and Logger type are then dropped
                    // without using a slot.
                    if (compareString.Trim().Length < 1)
                    {
                        continue;
                    }
                    if (compareString[0].Equals(' '))
                    {
                        compareString = compareString.TrimStart();
                    }
                    string paramName = compareString.Split('=')[0].TrimEnd();
                    string valString = compareString.Split('=')[1].TrimStart();
                    if (paramName.Equals("Date") || paramName.Equals("Logger type"))
                    {
                        continue;
                    }
                    else if (paramName.Equals("File index", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 1;
                    }
                    else if (paramName.Equals("Number of channels", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 2;
                    }
                    else if (paramName.Equals("Sampling Period", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 3;
                    }
                    else if (paramName.Equals("ADC Resolution", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 4;
                    }
                    else if (paramName.Equals("High pass filter", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 5;
                    }
                    else if (paramName.Equals("Low pass filter", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 6;
                    }
                    else if (paramName.Equals("Neural data signed", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 7;
                    }
                    else if (paramName.Equals("Number of neural bits", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 8;
                    }
                    else if (paramName.Equals("Audio Sampling rate", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 9;
                    }
                    else if (paramName.Equals("Audio gain", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 10;
                    }
                    else if (paramName.Equals("Audio data signed", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 11;
                    }
                    else if (paramName.Equals("Number of audio bits", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 12;
                    }
                    else if (paramName.Equals("Accelerometer Range", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 13;
                    }
                    else if (paramName.Equals("Gyroscope Range", StringComparison.InvariantCultureIgnoreCase))
                    {
                        output[l] = 14;
                    }


                    // A name not listed above still takes a pair, with its code slot left 0 and
                    // its value written, so a 0 code alone does not mark the end of the data. A
                    // 51st pair would index past the 100-element array and throw.
                    float val = DllInterfaceFunctions.GetValueFromString(valString);
                    output[l + 1] = val;
                    l = l + 2;
                }
            }
            return output;
        }


        /// <summary>
        /// Record 0 carries the file header; a null EventRecords list is rethrown with a load-first
        /// message.
        /// </summary>
        public string GetHeader()
        {
            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            try
            {
                return eventRecordSet.EventRecords[0].Header;
            }
            catch (NullReferenceException)
            {
                throw new NullReferenceException("Invalid request. You must load in a file before requesting a record.");
            }

        }

        /// <summary>
        /// 0 selects Period and 1 SystemDefined; any other value throws and leaves the current
        /// setting unchanged. The choice affects later GetIndexedRecord calls.
        /// </summary>
        public void ModifyDecimalDelimiter(int decimalDelimiter)
        {


            EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
            if (decimalDelimiter == 0)
            {
                eventRecordSet.DecimalDelimiter = DecimalDelimiter.Period;
            }
            else if (decimalDelimiter == 1)
            {
                eventRecordSet.DecimalDelimiter = DecimalDelimiter.SystemDefined;
            }
            else
            {
                throw new Exception("You have entered an invalid delimiter. The delimiter has not been changed");
            }
        }


        /// <summary>
        /// Any int is cast to ErrorStatus, so a code outside the enum gets the unknown-error text.
        /// </summary>
        public string GetErrorAsString(int error)
        {
            return ErrorCodeClass.GetErrorMessage((ErrorStatus)error);
        }


        /// <summary>
        /// Count - 1 leaves out record 0, so the result equals the number of indexes
        /// GetIndexedRecord accepts. The call also rebinds the eventRecordSet field to the shared
        /// instance.
        /// </summary>
        public int GetNumberOfRecords()
        {
            eventRecordSet = EventRecordSet.GetInstance;
            try
            {
                return eventRecordSet.EventRecords.Count - 1;
            }
            catch (NullReferenceException)
            {
                throw new NullReferenceException("Invalid request. You must load in a file before requesting the number of records.");
            }
        }

    }
}
