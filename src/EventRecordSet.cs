/*
 * Loads event log records from one or more binary files into one shared list of EventRecord rows,
 * with row 0 a header row that has no event type. ExtractEvents picks a parse path from the first
 * file's extension. The old format is read from a single file and gets file indices from the "File
 * index" rows. The new block format reads every file, joins text continuations, splits long
 * details and notes where each event-log file and data file begins and ends in the list.
 * SortEventsByTime then uses those boundaries to place each data file's rows after their matching
 * "Started recording" event and renumbers every row. All of this state lives on the object from
 * GetInstance, so ExtractEvents must run before SortEventsByTime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Holds the parsed rows and the per-file boundary lists. Each parse path assigns EventRecords
    /// anew rather than appending to it, so a successful parse replaces the previous set.
    /// </summary>
    sealed class EventRecordSet
    {
        /// <summary>
        /// The single object handed out by GetInstance. InitializeValues writes through this field
        /// rather than through this, so the reset reaches the parse state only when both are the
        /// same object.
        /// </summary>
        private static EventRecordSet instance;

        #region Properties

        /// <summary>
        /// Raised by ParseNewFileFormatSet once for each file that yielded blocks. It carries i +
        /// 1, the file's 1-based position in the list, so skipped files still count toward the
        /// number.
        /// </summary>
        public event EventHandler<FileLoadedEventArgs> FileLoaded;

        /// <summary>
        /// Running event count passed by ref into the old-format line reader and written back after
        /// each record. InitializeValues resets it to 0.
        /// </summary>
        private int EventNumber { get; set; }
        /// <summary>
        /// Passed to ReadEventLines for every old-format record. ExtractEvents replaces it with a
        /// fresh EventRecord right after the reset.
        /// </summary>
        private EventRecord ParentRecord { get; set; }
        /// <summary>
        /// Position reported back by the old-format parser. The read loop stops once it reaches
        /// 2097100.
        /// </summary>
        private int LineIndex { get; set; }
        /// <summary>
        /// The eight bytes read straight after the old-format header, which are handed to the
        /// parser as its first header buffer.
        /// </summary>
        private byte[] headerBuffer { get; set; }

        /// <summary>
        /// Rows given to callers. Index 0 is the header row, so every boundary index below counts
        /// it.
        /// </summary>
        internal List<EventRecord> EventRecords { get; private set; }
        /// <summary>
        /// For each event-log file, the index in EventRecords of its first row. It pairs by
        /// position with EventFileEndIndices, whose entries are exclusive ends. For example, a
        /// header plus a first event file of 5 rows gives start 1 and end 6. Both lists are filled
        /// only when more than one file is loaded.
        /// </summary>
        internal List<int> EventFileStartIndices { get; private set; }
        /// <summary>
        /// The same start positions for data files, paired by position with DataFileEndIndices.
        /// </summary>
        internal List<int> DataFileStartIndices { get; private set; }
        /// <summary>
        /// Exclusive end positions for data files, so end minus start is the row count that
        /// SortEvents passes to GetRange.
        /// </summary>
        internal List<int> DataFileEndIndices { get; private set; }
        /// <summary>
        /// Exclusive end positions for event-log files, matching EventFileStartIndices by position.
        /// </summary>
        internal List<int> EventFileEndIndices { get; private set; }
        /// <summary>
        /// Null after InitializeValues until it is set from the first file's extension.
        /// GetFileIndex also reads it to choose ':' or '=' as the delimiter.
        /// </summary>
        internal FileType? FileFormat { get; set; }

        /// <summary>
        /// Replaced by a new OldFileParser or NewFileParser at the start of each parse and cast
        /// back to that type at each use. A helper must therefore only run after the parse that
        /// created the matching parser.
        /// </summary>
        private FileParser FileParser { get; set; }

        private List<string> FileList { get; set; }

        #endregion Properties

        /// <summary>
        /// Set true by SortEventsByTime and by ParseNewFileFormat. ParseNewFileFormatSet and
        /// ParseFileBytes leave it as it is, and nothing here sets it back to false.
        /// </summary>
        public bool isFinishedProcessing = false;

        internal DecimalDelimiter DecimalDelimiter = Event_File_Reader_9_2.DecimalDelimiter.SystemDefined;

        public EventRecordSet()
        {
            
        }

        #region Methods

        #region Initialization Methods

        /// <summary>
        /// Guards creation in GetInstance so that two threads reaching it first cannot each build
        /// their own instance.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Creates the instance on first use under the lock. The return sits outside the lock and
        /// reads a field that has already been set by then.
        /// </summary>
        internal static EventRecordSet GetInstance
        {
            get
            {
                lock (padlock) /* For thread safety */
                {
                    if (instance is null) /* Create instance */
                    {
                        instance = new EventRecordSet();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Resets the per-parse counters and clears FileFormat so that it is derived again from the
        /// new list. EventRecords and the index lists are not cleared here; each parse path
        /// replaces them itself.
        /// </summary>
        private void InitializeValues(List<string> fileList)
        {
            instance.FileFormat = null;
            instance.EventNumber = 0;
            instance.ParentRecord = null;
            instance.LineIndex = 0;
            instance.headerBuffer = null;
            instance.FileList = fileList;
        }

        #endregion

        #region Parsing Methods

        /// <summary>Extract all events from original binary file.</summary>
        /// <returns>Errors or zero.</returns>
        internal ErrorCodeClass ExtractEvents(List<string> fileList, ErrorCodeClass errorCodeClass, CancellationToken token = default, IProgress<int> progress = null)
        {
            // A null or empty list returns errorCodeClass untouched and skips the reset, so the
            // previous EventRecords stay in place.
            if (fileList is null || fileList.Count < 1)
            {
                return errorCodeClass;
            }

            instance.InitializeValues(fileList);
            ParentRecord = new EventRecord();

            // Only the first file's extension decides the format, and every later file is parsed
            // the same way.
            instance.FileFormat = FileCollection.GetFileTypeByExtension(Path.GetExtension(fileList[0]));

            // Both Invalid and WriteToFile end with InvalidFileCollection before any file is
            // opened.
            if (instance.FileFormat == FileType.Invalid || instance.FileFormat == FileType.WriteToFile)
            {
                errorCodeClass.ErrorStatus = ErrorStatus.InvalidFileCollection;
                return errorCodeClass;
            }

            // Any other FileType value matches no case, so nothing is parsed and errorCodeClass is
            // returned as it came in.
            switch (instance.FileFormat)
            {
                case FileType.OldFileEventLogFile:
                    // The old path builds the list here because ParseOldFileFormat only appends to
                    // it. Only fileList[0] is read on this path.
                    EventRecords = new List<EventRecord>(100000);

                    ParseOldFileFormat(fileList[0], errorCodeClass);
                    break;

                case FileType.NewFileFormat:
                    // The new path builds its own list and sets EventRecords at its end, unless it
                    // is canceled first.
                    errorCodeClass = ParseNewFileFormatSet(fileList, errorCodeClass, token, progress);
                    break;
            }

            return errorCodeClass;
        }

        /// <summary>
        /// Removes the header so that all boundary indices become zero-based, sorts when the
        /// collection lists event-log files, then puts the header back and numbers every row.
        /// EventRecords must be non-empty, and when sorting runs, the four index lists must already
        /// be filled by a new-format parse.
        /// </summary>
        public void SortEventsByTime(FileCollection fileCollection)
        {
            // Store the header for later
            EventRecord header = EventRecords[0];
            EventRecords.RemoveAt(0);

            // Every boundary drops by one because the header is gone. For example, a first event
            // file spanning 1 to 6 becomes 0 to 5.
            if (fileCollection?.EventLogFiles != null && fileCollection.EventLogFiles.Length > 0)
            {
                // Store the indices of event files appropriately for later sorting.
                // The header has been removed.
                EventFileStartIndices = EventFileStartIndices.Select(x => x - 1).ToList();
                EventFileEndIndices = EventFileEndIndices.Select(x => x - 1).ToList();

                // Store the Indices of all the ancillary block stuff data files for sorting.
                // The header has been removed.
                DataFileStartIndices = DataFileStartIndices.Select(x => x - 1).ToList();
                DataFileEndIndices = DataFileEndIndices.Select(x => x - 1).ToList();

                // If they exist, sort events by time
                SortEvents();
            }


            // Insert it back
            EventRecords.Insert(0, header);
            // Numbers rows after the header: whole numbers for events and tenths for
            // continuations. For example, Event, ...Continued, ...Continued, Event get 1, 1.1, 1.2
            // and 2.
            decimal eventNumber = 0;
            EventRecords[0].EventNumber = eventNumber;
            for (int i = 1; i < EventRecords.Count; i++)
            {
                // This comparison ignores case, unlike the exact match SortEvents uses on the same
                // text.
                if (EventRecords[i].EventType.Equals("...Continued", StringComparison.InvariantCultureIgnoreCase))
                {
                    eventNumber += 0.1m;
                }
                else
                {
                    // Floor drops the tenths so the next event gets the next whole number. For
                    // example, after 1.2, Floor(2.2) gives 2.
                    eventNumber = Math.Floor(eventNumber + 1);
                }
                EventRecords[i].EventNumber = eventNumber;
            }

            // The set counts as finished only after this numbering pass.
            isFinishedProcessing = true;
        }

        /// <summary>
        /// Copies all event-file rows into one list and each data file into its own list, and finds
        /// every "Mode change" / "Started recording" row. It then assigns data files to those
        /// starts by time, removes recording start and stop rows from the data files, and
        /// interleaves the data after each start. It relies on SortEventsByTime having shifted the
        /// boundaries to zero-based indices.
        /// </summary>
        private void SortEvents()
        {
            // This is the number of milliseconds in a day, the offset applied to times past
            // midnight. Two of them bound the last recording start, which has no next event, so
            // that its blocks past midnight still fall within it.
            int msPerDay = 86400000;

            // Parallel lists with one entry per recording start: its time, its position in
            // eventFileRecords, and the time of the row after it.
            List<int> recordingStartTimes = new List<int>();
            List<int> recordingStartIndices = new List<int>();

            List<int> nextEventTimestamps = new List<int>();

            // Separate out the event-file records from the ancillary block data
            List<EventRecord> eventFileRecords = new List<EventRecord>();
            // Event files are joined in list order. For each, GetRange takes end minus start rows.
            for (int q = 0; q < EventFileStartIndices.Count(); q++)
            {
                eventFileRecords.AddRange(EventRecords.GetRange(EventFileStartIndices[q], EventFileEndIndices[q] - EventFileStartIndices[q]));
            }

            List<List<EventRecord>> DataEventRecords = new List<List<EventRecord>>();
            // Each data file stays a separate list because it is placed as a single unit. GetRange
            // returns a new list, so the RemoveAt calls below leave EventRecords as it is.
            for (int q = 0; q < DataFileStartIndices.Count(); q++)
            {
                DataEventRecords.Add(EventRecords.GetRange(DataFileStartIndices[q], DataFileEndIndices[q] - DataFileStartIndices[q]));
            }

            // Then we combine the event files
            // Find and store the "Started recording" events
            for (int i = 0; i < eventFileRecords.Count; i++)
            {
                // Both texts must match exactly, including case.
                if (eventFileRecords[i].Details.Equals("Started recording") && eventFileRecords[i].EventType.Equals("Mode change"))
                {
                    // The cast to int drops any fraction of a millisecond, here and for the next
                    // event's time.
                    recordingStartTimes.Add((int)eventFileRecords[i].TimeMsFromMidnight);
                    recordingStartIndices.Add(i);
                    if (i < eventFileRecords.Count - 1)
                    {
                        nextEventTimestamps.Add((int)eventFileRecords[i + 1].TimeMsFromMidnight);
                    }
                    else
                    {
                        nextEventTimestamps.Add(2 * msPerDay);
                    }
                }
            }

            // Compare timestamps in the data blocks to find which list is within the same time period as the current event.
            List<List<int>> groupedByFileIndex = new List<List<int>>();

            // Where the next start begins its search. It moves past each block taken, so blocks
            // before it are never looked at again.
            int startListIndex = 0;

            // For each start, every remaining block is tested. A block joins the start if its
            // first time equals the start time, or if that time falls before the next event's time
            // after midnight adjustment.
            for (int startIndex = 0; startIndex < recordingStartIndices.Count(); startIndex++)
            {
                // Midnight detection starts afresh for each recording start.
                bool isInNewDay = false;
                groupedByFileIndex.Add(new List<int>());

                for (int listIndex = startListIndex; listIndex < DataEventRecords.Count; listIndex++)
                {
                    // Only the first row's time of a block is compared, so each data block needs
                    // at least one row.
                    int dataStartTime = (int)DataEventRecords[listIndex][0].TimeMsFromMidnight;

                    // A data block whose first time equals the recording start belongs to that
                    // start, and later starts search only the blocks after it.
                    if (dataStartTime == recordingStartTimes[startIndex])
                    {
                        groupedByFileIndex[startIndex].Add(listIndex);
                        startListIndex = listIndex + 1;
                    }
                    else
                    {
                        if (listIndex > 0)
                        {
                            // When a block starts earlier than the block before it, the data has
                            // crossed midnight. From then on, within this start, a block time
                            // earlier than the recording start is shifted by a day.
                            if (dataStartTime < DataEventRecords[listIndex - 1][0].TimeMsFromMidnight)
                            {
                                isInNewDay = true;
                            }
                        }
                        float blockStartTime = dataStartTime; // Convert int to float
                        float nextEventTime = nextEventTimestamps[startIndex]; // Convert int to float

                        // For example, with a start at 86,000,000 and a next event at 86,300,000,
                        // a block at 100,000 after midnight becomes 86,500,000 and is not taken.
                        // Without the shift, it would compare as earlier than the next event.
                        if (isInNewDay && blockStartTime < recordingStartTimes[startIndex])
                        {
                            blockStartTime += msPerDay;
                        }
                        // A next event earlier than the recording start lies past midnight.
                        if (nextEventTime < recordingStartTimes[startIndex])
                        {
                            nextEventTime += msPerDay;
                        }

                        if (blockStartTime < nextEventTime)
                        {
                            groupedByFileIndex[startIndex].Add(listIndex);
                            startListIndex = listIndex + 1;
                        }
                    }
                }
            }
            List<EventRecord> mergedRecords = new List<EventRecord>();

            // Runs after the grouping, which read each block's first time while a start row could
            // still be that first row. Removing the data files' own recording start and stop rows
            // leaves only the event-file rows to mark them. The j-- keeps j on the row that slid
            // into the removed slot.
            for (int i = 0; i < DataEventRecords.Count; i++)
            {
                for (int j = 0; j < DataEventRecords[i].Count; j++)
                {
                    if ((DataEventRecords[i][j].Details.Equals("Started recording") || DataEventRecords[i][j].Details.Equals("Stopped recording")) &&
                        DataEventRecords[i][j].EventType.Equals("Mode change"))
                    {
                        DataEventRecords[i].RemoveAt(j);
                        j--;
                    }
                }
            }

            // Put the data files where they belong in the event files (in between the events)
            int lastDataBoundary = 0;
            // For each start, copies the event-file rows from lastDataBoundary through the start
            // row inclusive, then the data blocks grouped to it. For example, with starts at 3 and
            // 7, it copies rows 0 to 3 and then rows 4 to 7, and the boundary ends at 8.
            for (int i = 0; i < recordingStartIndices.Count; i++)
            {
                mergedRecords.AddRange(DeepCopyEventRecords.CopyEventRecords(eventFileRecords.GetRange(
                    lastDataBoundary, recordingStartIndices[i] - lastDataBoundary + 1)));
                // Start where we finished last time.
                lastDataBoundary = recordingStartIndices[i] + 1;


                for (int j = 0; j < groupedByFileIndex[i].Count; j++)
                {
                    int indexForGroupedRecords = groupedByFileIndex[i][j];
                    mergedRecords.AddRange(DeepCopyEventRecords.CopyEventRecords(DataEventRecords[indexForGroupedRecords]));
                }
            }
            // Copy the last chunk of event-file records.
            if (lastDataBoundary < eventFileRecords.Count)
            {
                mergedRecords.AddRange(DeepCopyEventRecords.CopyEventRecords(eventFileRecords.GetRange(
                    lastDataBoundary, eventFileRecords.Count - lastDataBoundary)));
            }

            // Then re-number the Event Records
            for (int i = 1; i < mergedRecords.Count; i++)
            {
                // Renames parser continuations so both spellings count as continuations. Row 0
                // keeps its parsed number, and SortEventsByTime numbers every row again once the
                // header is back.
                if (mergedRecords[i].EventType.Equals("Continuation record"))
                {
                    mergedRecords[i].EventType = "...Continued";
                }
                if (mergedRecords[i].EventType.Equals("...Continued"))
                {
                    mergedRecords[i].EventNumber = mergedRecords[i - 1].EventNumber + 0.1m;
                }
                else
                {
                    // Floor moves to the next whole number. For example, a row after 4.2 gets 5.
                    mergedRecords[i].EventNumber = Math.Floor(mergedRecords[i - 1].EventNumber + 1);
                }
            }

            this.EventRecords = mergedRecords;
        }

        /// <summary>
        /// Returns the position in the list of the first value greater than startRecordingIndex, or
        /// -1 when there is none.
        /// </summary>
        private int FindStopRecording(int startRecordingIndex, List<int> stopRecordingIndex)
        {
            // Search in the Event Records since the start recording timestamp
            return stopRecordingIndex.FindIndex(x => x > startRecordingIndex);
        }

        /// <summary>
        /// Reads one old-format file. It takes the header text as row 0 and eight header bytes,
        /// then reads records until the parser finds no real record or LineIndex reaches its bound.
        /// Continuations are merged into earlier text rows, and long recording parameters are split
        /// into several rows. File indices are assigned at the end. A missing file and other IO
        /// errors both report InputFileNotFound.
        /// </summary>
        private void ParseOldFileFormat(string fileName, ErrorCodeClass errorCodeClass)
        {
            FileParser = new OldFileParser();
            if (!File.Exists(fileName))
            {
                errorCodeClass.ErrorStatus = ErrorStatus.InputFileNotFound;
                return;
            }

            try
            {
                using (FileStream inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (BinaryReader bReader = new BinaryReader(inStream))
                {
                    // The header is read first so that the stream then points at the eight-byte
                    // header buffer.
                    string header = ((OldFileParser)FileParser).ReadHeader(bReader);

                    EventRecord er = new EventRecord();
                    er.Header = header;
                    // This row's EventType is never set, and the continuation search below stops
                    // on that null.
                    EventRecords.Add(er);

                    headerBuffer = bReader.ReadBytes(8);

                    ((OldFileParser)FileParser).SetFirstHeaderBuffer(headerBuffer);

                    do
                    {
                        // Properties cannot be passed by ref, so the index and count are copied
                        // into locals and written back after each call.
                        int index = LineIndex;
                        bool foundRealRecord = ((OldFileParser)FileParser).SkipRogueZeros(bReader, ref index);

                        LineIndex = index;

                        // No further real record ends the read even before the line bound.
                        if (!foundRealRecord)
                        {
                            break;
                        }

                        int eventCount = EventNumber;
                        EventRecord eventRecord = ((OldFileParser)FileParser).ReadEventLines(bReader, ref index, ref eventCount, ParentRecord);

                        LineIndex = index;
                        EventNumber = eventCount;


                        // Walks back from the last row to the nearest "Free text" or "PC-generated
                        // comment" row and appends this continuation's text to it. The
                        // continuation row itself is not added in that case.
                        if (eventRecord.EventType.Equals("Continuation record"))
                        {
                            int record = EventRecords.Count - 1;
                            bool foundMatch = false;
                            do
                            {
                                // The header row has no event type. A continuation with no text
                                // row before it is kept as its own row.
                                if (EventRecords[record].EventType is null)
                                {
                                    this.EventRecords.Add(eventRecord);
                                    break;
                                }
                                if (EventRecords[record].EventType.Equals("Free text") ||
                                    EventRecords[record].EventType.Equals("PC-generated comment"))
                                {
                                    EventRecords[record].Details = EventRecords[record].Details + eventRecord.Details;
                                    foundMatch = true;
                                }
                                else
                                {
                                    record--;
                                }
                            } while (!foundMatch || record < 0);
                        }
                        // Parameters with fewer than two semicolons stay one row.
                        else if (eventRecord.EventTypeLogRecord == LogRecordFormats.RecordingParamsRecord && eventRecord.Details.AllIndexesOf(";").Count > 1)
                        {
                            // Split it up for datatable limitations
                            List<int> semicolons = eventRecord.Details.AllIndexesOf(";");
                            string totalDetails = eventRecord.Details;

                            // Trace with 10 semicolons: semicolonIndex starts at Min(4, 9) - 1 =
                            // 3, so the first row runs through the fourth semicolon. The loop then
                            // moves to 7 and then to Min(11, 9) = 9, giving rows of 4, 4 and 2
                            // semicolons. With 2 semicolons it starts at 0, so the first row and
                            // the continuation each end at one semicolon.
                            const int SEMIS_PER_RECORD = 4;
                            int semicolonIndex = (Math.Min(SEMIS_PER_RECORD, semicolons.Count - 1) - 1);

                            int previousIndex = 0;
                            int detailsIndex = semicolons[Math.Min(semicolonIndex, semicolons.Count - 1)] + 1;
                            eventRecord.Details = eventRecord.Details.Substring(0, detailsIndex);
                            this.EventRecords.Add(eventRecord);
                            // Pieces are numbered in tenths from the parent's number; for example,
                            // a parent at 12 gives 12.1 and 12.2.
                            decimal continuationNumber = eventRecord.EventNumber;

                            while (semicolonIndex < semicolons.Count)
                            {
                                EventRecord newEventRecord = new EventRecord();
                                continuationNumber += 0.1m;
                                semicolonIndex += SEMIS_PER_RECORD;

                                previousIndex = detailsIndex;
                                detailsIndex = semicolons[Math.Min(semicolonIndex, semicolons.Count - 1)] + 1;

                                newEventRecord.EventNumber = continuationNumber;
                                newEventRecord.EventType = "...Continued";
                                // Pieces copy the parent's time, source and stamp so that they
                                // sort and display with it.
                                newEventRecord.TimeMsFromMidnight = eventRecord.TimeMsFromMidnight;
                                newEventRecord.TimeSource = eventRecord.TimeSource;
                                newEventRecord.TimeStamp = eventRecord.TimeStamp;
                                newEventRecord.EventTypeLogRecord = LogRecordFormats.RecordingParamsRecord;
                                newEventRecord.Details = totalDetails.Substring(previousIndex, detailsIndex - previousIndex);

                                this.EventRecords.Add(newEventRecord);
                            }
                        }
                        else
                        {
                            this.EventRecords.Add(eventRecord);
                        }
                    } while (LineIndex < 2097100);
                    // Runs after the whole file is read because it needs every file start time in
                    // the list.
                    SetFileIndices(EventRecords);
                }
            }
            catch (UnauthorizedAccessException)
            {
                errorCodeClass.ErrorStatus = ErrorStatus.UnauthorizedFileAccess;
            }
            catch (IOException)
            {
                errorCodeClass.ErrorStatus = ErrorStatus.InputFileNotFound;
            }
        }

        /// <summary>
        /// Sleeps 10 ms per step, reports i every 50 steps starting at 0, and returns as soon as
        /// cancellation is seen after a step. progress must not be null, since Report is called on
        /// it without a check.
        /// </summary>
        public void SumTest(int value, CancellationToken token, IProgress<int> progress)
        {
            int sum = 0;
            for (int i = 0; i < value; i++)
            {
                Thread.Sleep(10);
                sum += i;
                if (i % 50 == 0)
                {
                    progress.Report(i);
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }


            }
        }

        /// <summary>
        /// Parses each file through a stream. It uses the block header at offset 0 or else the
        /// first id match found by searching the whole file, then joins the event bytes and parses
        /// each event. File numbers are tracked across files, continuations are merged, and details
        /// over 100 characters are split. Any file error shows a message box and returns at once.
        /// </summary>
        private ErrorCodeClass ParseNewFileFormat(List<string> fileList, ErrorCodeClass errorCodeClass, CancellationToken token, IProgress<int> progress = null, ProgressForm progressForm = null)
        {

            // A file counts as an event log when its name contains "Event" in any case. Every
            // other file is treated as a data file.
            List<string> eventLogFiles = fileList.FindAll(x => Path.GetFileName(x).IndexOf("Event", StringComparison.InvariantCultureIgnoreCase) >= 0);
            List<EventRecord> eventRecords = new List<EventRecord>(100000);
            FileParser = new NewFileParser();
            EventFileStartIndices = new List<int>();
            EventFileEndIndices = new List<int>();
            DataFileStartIndices = new List<int>();
            DataFileEndIndices = new List<int>();

            // The id bytes come from BitConverter, so they are in the platform's byte order.
            byte[] id = BitConverter.GetBytes(NewFileConstants.ConstId);
            byte[] eventsByte;


            int eventIndex = 0;

            // Header row with an empty Header and no event type. Parent searches stop on it.
            EventRecord er = new EventRecord();
            er.Header = "";
            eventRecords.Add(er);
            int fileNumberTemp = 0;
            // The two most recent "File index" rows, as number and time. Rows without a file index
            // are given one of the two numbers by time.
            int previousFileNumber = 0, nextFileNumber = 0;
            double previousFileTimestamp = 0, nextFileTimestamp = 0;
            int i = 0;
            while (i < fileList.Count)
            {
                string fileName = fileList[i];
                try
                {
                    using (FileStream inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    using (BinaryReader bReader = new BinaryReader(inStream))
                    {
                        byte[] block_header = bReader.ReadBytes(NewFileConstants.SizeOfBlockHeader);

                        bool isValidBlockHeader = ((NewFileParser)FileParser).ParseBlockHeader(block_header);
                        // When offset 0 does not hold a valid block header, the whole file is
                        // searched for the id bytes. A file with no match is skipped after a
                        // warning and gets no boundaries.
                        if (!isValidBlockHeader)
                        {
                            byte[] fileBytes = File.ReadAllBytes(fileName);
                            List<int> idByteIndex = fileBytes.FindSubarray(id);

                            if (idByteIndex.Count == 0)
                            {
                                MessageBox.Show("Warning: No valid events in the file: " + fileName, "No events in file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                i++;
                                continue;
                            }
                            else
                            {
                                // Rereads the header at the first match so that ExtractEventBytes
                                // continues from just after it.
                                bReader.BaseStream.Seek(idByteIndex[0], SeekOrigin.Begin);
                                block_header = bReader.ReadBytes(NewFileConstants.SizeOfBlockHeader);
                                ((NewFileParser)FileParser).ParseBlockHeader(block_header);
                            }
                        }

                        // Concatenate the event data into one contiguous array.
                        eventsByte = ((NewFileParser)FileParser).ExtractEventBytes(inStream, bReader).ToArray();
                        ((NewFileParser)FileParser).SetEventData(eventsByte);

                    }
                }

                catch (UnauthorizedAccessException)
                {
                    MessageBox.Show("You do not have the authority to access these files", "Unauthorized file access", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    errorCodeClass.ErrorStatus = ErrorStatus.UnauthorizedFileAccess;
                    return errorCodeClass;
                }
                catch (IOException)
                {
                    MessageBox.Show("The input files cannot be found", "Files not found", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    errorCodeClass.ErrorStatus = ErrorStatus.InputFileNotFound;
                    return errorCodeClass;
                }

                // Store for setting up the blocks of Data File Event Records and Data Event Records that need to be placed within the event file Event Records at specific times.
                if (eventLogFiles.Contains(fileName) && fileList.Count() > 1)
                {
                    this.EventFileStartIndices.Add(eventRecords.Count);
                }
                // Store the Indices of all the ancillary block stuff data files for sorting.
                else if (fileList.Count() > 1)
                {
                    this.DataFileStartIndices.Add(eventRecords.Count);
                }
                List<int> eventIndices = ((NewFileParser)FileParser).GetEventIndices();
                for (int eventByteIndex = 0; eventByteIndex < eventIndices.Count; eventByteIndex++)
                {
                    er = ((NewFileParser)FileParser).ParseEventRecord(eventIndices[eventByteIndex]);
                    // eventIndex counts parsed events across all files. Split pieces and merged
                    // continuations do not get numbers of their own.
                    er.EventNumber = eventIndex;

                    // A row that carries a file index shifts the current file number and time into
                    // the previous slots.
                    fileNumberTemp = GetFileIndex(er.Details);
                    if (fileNumberTemp >= 0)
                    {
                        previousFileNumber = nextFileNumber;
                        nextFileNumber = fileNumberTemp;
                        er.FileIndex = nextFileNumber;

                        previousFileTimestamp = nextFileTimestamp;
                        nextFileTimestamp = er.TimeMsFromMidnight;
                    }
                    else
                    {
                        // The timestamps in the data etc may be on either side, so it has to be this way.
                        if (er.EventTypeLogRecord != LogRecordFormats.RecordingParamsRecord &&
                            !(er.EventTypeLogRecord == LogRecordFormats.ModeChangeRecord &&
                            er.Details.Contains("File started")))
                        {
                            // For example, with file 3 started at 1,000 and file 4 at 5,000, a row
                            // at 4,000 gets 3 and a row at 6,000 gets 4. Recording-parameters rows
                            // and "File started" mode changes keep the FileIndex they were parsed
                            // with.
                            er.FileIndex = er.TimeMsFromMidnight < nextFileTimestamp? previousFileNumber : nextFileNumber;
                        }
                    }
                    // A continuation is appended to the nearest earlier "Free text" or
                    // "PC-generated comment" row and is not added itself. If the walk stops at a
                    // row with null Details, the continuation is added as its own row instead.
                    if (er.EventType.Equals("Continuation record"))
                    {
                        // Find a parent record to merge it into.
                        int parentRecord = eventRecords.Count - 1;
                        bool foundMatch = false;
                        do
                        {
                            if (eventRecords[parentRecord].EventType is null)
                            {
                                break;
                            }
                            if (eventRecords[parentRecord].EventType.Equals("Free text") ||
                                eventRecords[parentRecord].EventType.Equals("PC-generated comment"))
                            {
                                eventRecords[parentRecord].Details = eventRecords[parentRecord].Details + er.Details;
                                foundMatch = true;
                            }
                            else
                            {
                                parentRecord--;
                            }
                        } while (!foundMatch || parentRecord < 0);
                        if (eventRecords[parentRecord].Details == null)
                        {
                            eventRecords.Add(er);
                            continue;
                        }
                        // A merged parent longer than 100 characters is replaced in place by its
                        // split rows.
                        if (eventRecords[parentRecord].Details.Length > 100)
                        {
                            // The parent is replaced at the same position so that later rows keep
                            // their order. The fresh list passed in holds only the split pieces.
                            EventRecord temp = eventRecords[parentRecord];
                            eventRecords.RemoveAt(parentRecord);
                            eventRecords.InsertRange(parentRecord, SplitEventRecord(temp, eventIndex, 100, new List<EventRecord>()));
                        }
                        eventIndex++;
                        continue;
                    }
                    if (er.Details.Length > 100)
                    {
                        // SplitEventRecord appends the pieces to the list it is given and returns
                        // that same list.
                        eventRecords = SplitEventRecord(er, eventIndex, 100, eventRecords);
                    }
                    else
                    {
                        eventRecords.Add(er);
                    }

                    eventIndex++;
                }



                // Store the indices of event files appropriately for later sorting.
                if (eventLogFiles.Contains(fileName) && fileList.Count() > 1)
                {
                    this.EventFileEndIndices.Add(eventRecords.Count);
                }
                // Store the Indices of all the ancillary block stuff data files for sorting.
                else if (fileList.Count() > 1)
                {
                    this.DataFileEndIndices.Add(eventRecords.Count);
                }

                // Cancellation is checked after each file's rows are added. Returning here leaves
                // EventRecords at its previous value.
                if (token.IsCancellationRequested)
                {
                    errorCodeClass.ErrorStatus = ErrorStatus.Canceled;
                    return errorCodeClass;
                }
                else if (progress != null)
                {
                    // Reports how many files have been read so far, i + 1.
                    progress.Report(i + 1);
                }

                i++;
            }
            // File indices are fixed before the copy, so the copied rows carry them.
            SetContinuationEvents(eventRecords);
            this.EventRecords = DeepCopyEventRecords.CopyEventRecords(eventRecords);

            instance.isFinishedProcessing = true;

            return errorCodeClass;
        }

        /// <summary>
        /// Parses every event offset in the parser's current buffer into eventRecords. eventNumber
        /// restarts at 0 on each call, so numbering starts over for each file. The file number and
        /// time refs persist across calls, so a file's first rows can take the previous file's
        /// values.
        /// </summary>
        private void ParseEventBytes(ref EventRecord er, ref List<EventRecord> eventRecords, ref int previousFileNumber, ref int nextFileNumber, ref double previousFileTimestamp, ref double nextFileTimestamp)
        {
            List<int> eventIndices = ((NewFileParser)FileParser).GetEventIndices();

            int eventNumber = 0;
            for (int eventByteIndex = 0; eventByteIndex < eventIndices.Count; eventByteIndex++)
            {
                ParseThisEvent(ref er, eventIndices[eventByteIndex], ref previousFileNumber, ref nextFileNumber, ref previousFileTimestamp, ref nextFileTimestamp);
                er.EventNumber = eventNumber;

                if (er.EventType.Equals("Continuation record"))
                {
                    SplitContinueEvents(eventRecords, er, 100, eventNumber);
                }
                else if (er.Details.Length > 100)
                {
                    eventRecords = SplitEventRecord(er, eventNumber, 100, eventRecords);
                }
                else
                {
                    eventRecords.Add(er);
                }

                eventNumber++;
            }
        }

        /// <summary>Parses an event and performs secondary tasks.</summary>
        private void ParseThisEvent(ref EventRecord er, int eventStartIdx, ref int previousFileNumber, ref int nextFileNumber, ref double previousFileTimestamp, ref double nextFileTimestamp)
        {
            // Parse the event
            er = ((NewFileParser)FileParser).ParseEventRecord(eventStartIdx);

            // set file indexes on event detail records.
            var fileNumberTemp = GetFileIndex(er.Details);
            // A row carrying "File index" becomes the current file, and the previous current file
            // and its time move back one slot.
            if (fileNumberTemp >= 0)
            {
                UpdateFileNumber(fileNumberTemp, ref previousFileNumber, ref nextFileNumber);
                UpdateTimestamps(er.TimeMsFromMidnight, ref previousFileTimestamp, ref nextFileTimestamp);
                er.FileIndex = nextFileNumber;
            }
            else
            {
                UpdateFileNumberOfEvent(ref er, nextFileTimestamp, previousFileNumber, nextFileNumber);
            }

        }

        /// <summary>
        /// Assigns the earlier file to a row timed before the latest file start, and the latest
        /// file otherwise. Recording-parameters rows and "File started" mode changes are left as
        /// they are.
        /// </summary>
        private void UpdateFileNumberOfEvent(ref EventRecord er, double nextFileTimestamp, int previousFileNumber, int nextFileNumber)
        {
            if (!(er.EventTypeLogRecord == LogRecordFormats.RecordingParamsRecord ||

                (er.EventTypeLogRecord == LogRecordFormats.ModeChangeRecord &&
                er.Details.Contains("File started"))))
            {
                er.FileIndex = er.TimeMsFromMidnight < nextFileTimestamp ? previousFileNumber : nextFileNumber;
            }
        }

        /// <summary>
        /// Appends the continuation's text to the nearest earlier text row, and adds the
        /// continuation as its own row when the row reached has null Details. A parent that grows
        /// past maxCharsPerLine is replaced in place by its split pieces.
        /// </summary>
        private void SplitContinueEvents(List<EventRecord> eventRecords, EventRecord er, int maxCharsPerLine, int count)
        {
            // Merge it with the parent record
            int parentIndex = eventRecords.Count - 1;
            bool foundMatch = false;
            do
            {
                if (eventRecords[parentIndex].EventType is null)
                {
                    break;
                }
                if (eventRecords[parentIndex].EventType.Equals("Free text") ||
                    eventRecords[parentIndex].EventType.Equals("PC-generated comment"))
                {
                    eventRecords[parentIndex].Details += er.Details;
                    foundMatch = true;
                }
                else
                {
                    parentIndex--;
                }
            } while (!foundMatch || parentIndex < 0);

            if (eventRecords[parentIndex].Details == null)
            {
                eventRecords.Add(er);
            }
            else if (eventRecords[parentIndex].Details.Length > maxCharsPerLine)
            {
                EventRecord temp = eventRecords[parentIndex];
                eventRecords.RemoveAt(parentIndex);
                eventRecords.InsertRange(parentIndex, SplitEventRecord(temp, count, maxCharsPerLine, new List<EventRecord>()));
            }
        }

        /// <summary>
        /// Shifts the current file number into the previous slot before storing the new one.
        /// </summary>
        private void UpdateFileNumber(int fileNumberTemp, ref int previousFileNumber, ref int nextFileNumber)
        {
            previousFileNumber = nextFileNumber;
            nextFileNumber = fileNumberTemp;
        }

        /// <summary>
        /// Keeps the times in step with UpdateFileNumber so that each number is paired with the
        /// time its file started.
        /// </summary>
        private void UpdateTimestamps (double thisEventTime, ref double previousFileTimestamp, ref double nextFileTimestamp)
        {
            previousFileTimestamp= nextFileTimestamp;
            nextFileTimestamp = thisEventTime;
        }

        /// <summary>
        /// Finds every block header by its id bytes, parses the first 108-byte header, and joins
        /// the event payloads of all blocks into the parser's event buffer. It returns
        /// NoBlockHeadersFound, after a warning, when no id is found.
        /// </summary>
        private int ExtractEventBytesBlockFormat(byte[] filebytes, byte[] constIdBytes, string filename)
        {
            // Find block header indices
            List<int> blockheaderByteIndex = filebytes.FindSubarray(constIdBytes);

            if (blockheaderByteIndex.Count == 0)
            {
                MessageBox.Show(String.Format("Warning: No valid blocks in file: {0}", filename), "No block headers in file", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return (int)ErrorStatus.NoBlockHeadersFound;
            }

            // Extract block header
            byte[] block_header = filebytes.SubArray(blockheaderByteIndex[0], NewFileConstants.SizeOfBlockHeader);

            ((NewFileParser)FileParser).ParseBlockHeader(block_header);

            // Concatenate the event data into one contiguous array.
            List<byte> eventsByte = ((NewFileParser)FileParser).ExtractEventsFromAllFileBytes(filebytes, blockheaderByteIndex);
            ((NewFileParser)FileParser).SetEventData(eventsByte.ToArray());

            // ParseFileBytes treats a status above zero as a failure, while ParseNewFileFormatSet
            // treats any status other than Ok as one.
            return (int)ErrorStatus.Ok;

        }

        /// <summary>
        /// Parses an in-memory byte array as one block-format file. The boundary lists are emptied,
        /// so a later sort places no data blocks. FileFormat is left unchanged, so GetFileIndex
        /// uses the delimiter of the last ExtractEvents format.
        /// </summary>
        public ErrorCodeClass ParseFileBytes(byte[] data, string filename)
        {
            this.EventFileStartIndices = new List<int>();
            this.EventFileEndIndices = new List<int>();
            this.DataFileStartIndices = new List<int>();
            this.DataFileEndIndices = new List<int>();

            ErrorCodeClass errorCodeClass = new ErrorCodeClass();


            byte[] id = BitConverter.GetBytes(NewFileConstants.ConstId);

            List<EventRecord> eventRecords = new List<EventRecord>(100000);
            EventRecord eventRecord = new EventRecord();
            eventRecord.Header = "";
            eventRecords.Add(eventRecord);
            // A fresh record serves as the ref slot that ParseEventBytes fills for each event.
            eventRecord = new EventRecord();

            FileParser = new NewFileParser();
            int previousFileNumber = 0, nextFileNumber = 0;
            double previousFileTimestamp = 0, nextFileTimestamp = 0;

            int extractStatus = ExtractEventBytesBlockFormat(data, id, filename);

            if (extractStatus > 0)
            {
                errorCodeClass.ErrorStatus = (ErrorStatus)extractStatus;
                return errorCodeClass;
            }

            // Iterate through and parse event bytes
            ParseEventBytes(ref eventRecord, ref eventRecords, ref previousFileNumber, ref nextFileNumber, ref previousFileTimestamp, ref nextFileTimestamp);

            // Set continuation events
            SetContinuationEvents(eventRecords);


            this.EventRecords = DeepCopyEventRecords.CopyEventRecords(eventRecords);

            return errorCodeClass;
        }

        /// <summary>
        /// Reads each whole file into memory and extracts its blocks, skipping files without
        /// blocks. It records a start index, parses the file, records an end index, then raises
        /// FileLoaded and checks for cancellation. EventRecords is replaced only after every file
        /// has been read.
        /// </summary>
        private ErrorCodeClass ParseNewFileFormatSet(List<string> fileList, ErrorCodeClass errorCodeClass, CancellationToken token, IProgress<int> progress = null)
        {
            // Uses the same "Event" name rule as ParseNewFileFormat to tell event logs from data
            // files.
            List<string> eventLogFiles = fileList.FindAll(x => Path.GetFileName(x).IndexOf("Event", StringComparison.InvariantCultureIgnoreCase) >= 0);
            List<EventRecord> eventRecords = new List<EventRecord>(100000);
            FileParser = new NewFileParser();
            EventFileStartIndices = new List<int>();
            EventFileEndIndices = new List<int>();
            DataFileStartIndices = new List<int>();
            DataFileEndIndices = new List<int>();

            byte[] id = BitConverter.GetBytes(NewFileConstants.ConstId);

            EventRecord er = new EventRecord();
            er.Header = "";
            eventRecords.Add(er);
            int previousFileNumber = 0, nextFileNumber = 0;
            double previousFileTimestamp = 0, nextFileTimestamp = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                string fileName = fileList[i];
                byte[] fileBytes = File.ReadAllBytes(fileName);
                int extractStatus = ExtractEventBytesBlockFormat(fileBytes, id, fileName);
                // A file without blocks is skipped after the warning, as in ParseNewFileFormat.
                if (extractStatus != (int)ErrorStatus.Ok)
                {
                    continue;
                }
                // Store for setting up the blocks of Data File Event Records and Data Event Records that need to be placed within the event file Event Records at specific times.
                if (eventLogFiles.Contains(fileName) && fileList.Count() > 1)
                {
                    this.EventFileStartIndices.Add(eventRecords.Count);
                }
                // Store the Indices of all the ancillary block stuff data files for sorting.
                else if (fileList.Count() > 1)
                {
                    this.DataFileStartIndices.Add(eventRecords.Count);
                }

                ParseEventBytes(ref er, ref eventRecords, ref previousFileNumber, ref nextFileNumber, ref previousFileTimestamp, ref nextFileTimestamp);

                // Store the indices of event files appropriately for later sorting.
                if (eventLogFiles.Contains(fileName) && fileList.Count() > 1)
                {
                    this.EventFileEndIndices.Add(eventRecords.Count);
                }
                // Store the Indices of all the ancillary block stuff data files for sorting.
                else if (fileList.Count() > 1)
                {
                    this.DataFileEndIndices.Add(eventRecords.Count);
                }

                FileLoaded?.Invoke(this, new FileLoadedEventArgs(i + 1));

                if (token.IsCancellationRequested)
                {
                    errorCodeClass.ErrorStatus = ErrorStatus.Canceled;
                    return errorCodeClass;
                }
                else if (progress != null)
                {
                    // Reports the zero-based i, unlike the i + 1 in ParseNewFileFormat.
                    progress.Report(i);
                }
            }

            // Set continuation events
            SetContinuationEvents(eventRecords);
            // Set events into active events list. The set is finished only once SortEventsByTime
            // has run.
            this.EventRecords = DeepCopyEventRecords.CopyEventRecords(eventRecords);

            return errorCodeClass;
        }

        /// <summary>
        /// Gives each run of rows that starts at a recording-parameters row the FileIndex of the
        /// next new-file record, or of the last row when none follows. The scan then resumes at
        /// that record.
        /// </summary>
        private void SetContinuationEvents(List<EventRecord> eventRecords)
        {
            for (int i = 0; i < eventRecords.Count; i++)
            {
                List<EventRecord> eventRecordSingleFile = new List<EventRecord>(100);

                EventRecord temp = eventRecords[i];
                int fileIndex = -1;

                // For example, rows 5 and 6 are parameters, row 7 is another kind, and row 8 is a
                // new-file record with FileIndex 4: rows 5 to 7 get 4. i becomes 8, and the loop's
                // i++ then moves on to row 9.
                if (temp.EventTypeLogRecord == LogRecordFormats.RecordingParamsRecord)
                {
                    EventRecord lastEvent = temp;
                    int eventIndex = i;
                    // When no new-file record follows, the run stops before the last row, which is
                    // not added to it but still supplies the FileIndex.
                    while (lastEvent.EventTypeLogRecord != LogRecordFormats.NewFileRecord && eventIndex < eventRecords.Count - 1)
                    {
                        eventRecordSingleFile.Add(lastEvent);
                        eventIndex++;

                        lastEvent = eventRecords[eventIndex];
                    }
                    fileIndex = lastEvent.FileIndex;
                    for (int j = 0; j < eventRecordSingleFile.Count; j++)
                    {
                        eventRecordSingleFile[j].FileIndex = fileIndex;
                    }

                    i = eventIndex;
                    continue;
                }
            }
        }

        /// <summary>
        /// Assigns file indices to old-format rows after the header. Recording-parameters rows and
        /// "Started recording" mode changes take the file start nearest in time. Other rows take
        /// the latest file start at or before them, but only inside a recording period and between
        /// the first and last file start. All other rows get defaultFileIndex.
        /// </summary>
        private void SetFileIndices (List<EventRecord> eventRecords)
        {
            var fileStartTimes = GetFileStartTimes(eventRecords);
            // Without a file start there is no file to assign, and every row keeps its index.
            if (fileStartTimes.Length == 0)
            {
                return;
            }
            var recordings = GetRecordings(eventRecords);

            const int defaultFileIndex = 99999;

            for (int i = 1; i < eventRecords.Count; i++)
            {
                EventRecord thisRecord = eventRecords[i];
                // The && binds tighter than the ||, so the "Started recording" test applies only
                // to mode-change rows.
                if (thisRecord.EventTypeLogRecord == LogRecordFormats.RecordingParamsRecord ||
                    thisRecord.EventTypeLogRecord == LogRecordFormats.ModeChangeRecord
                    && thisRecord.Details.Contains("Started recording"))
                {
                    // The strict < keeps the earlier start on a tie. For example, with starts at
                    // 1,000 and 3,000, a row at 2,000 gets the first one.
                    double minDiff = int.MaxValue;
                    int minDiffIndex = -1;
                    for (int j = 0; j < fileStartTimes.Length; j++)
                    {
                        var diff = Math.Abs(fileStartTimes[j].FileStartTime - thisRecord.TimeMsFromMidnight);

                        if (diff < minDiff)
                        {
                            minDiff = Math.Min(minDiff, diff);
                            minDiffIndex = j;
                        }
                    }
                    thisRecord.FileIndex = fileStartTimes[minDiffIndex].FileIndex;
                    continue;
                }

                // Uses the first and last file starts in row order as the range limits.
                if ((thisRecord.TimeMsFromMidnight < fileStartTimes[0].FileStartTime) ||
                    (thisRecord.TimeMsFromMidnight > fileStartTimes[fileStartTimes.Length - 1].FileStartTime))
                {
                    thisRecord.FileIndex = defaultFileIndex;
                    continue;
                }

                bool isInRecordingPeriod = false;
                // Checks whether any recording contains the row's time, with both ends included.
                for (int j = 0; j < recordings.Length; j++)
                {
                    if (!isInRecordingPeriod)
                    {
                        if (thisRecord.TimeMsFromMidnight >= recordings[j].StartRecordingTimestamp &&
                            thisRecord.TimeMsFromMidnight <= recordings[j].EndRecordingTimestamp)
                        {
                            isInRecordingPeriod = true;
                        }
                    }
                }

                if (isInRecordingPeriod)
                {
                    // Finds the first start later than the row and subtracts one. For example,
                    // with starts at 1,000, 5,000 and 9,000, a row at 6,000 gets the 5,000 start.
                    // When no start is later, FindIndex gives -1, the result is -2, and the last
                    // start is used.
                    int index = Array.FindIndex(fileStartTimes, x => x.FileStartTime > thisRecord.TimeMsFromMidnight) - 1;

                    if (index < 0)
                    {
                        index = fileStartTimes.Length - 1;
                    }

                    thisRecord.FileIndex = fileStartTimes[index].FileIndex;
                }
                else
                {
                    thisRecord.FileIndex = defaultFileIndex;
                }
            }
        }

        /// <summary>
        /// Pairs each "Stopped recording" with the latest "Started recording" before it, ignoring
        /// case, and keeps the indices and times of both. A stop with no earlier start pairs with
        /// row 0, and two stops after one start both pair with it.
        /// </summary>
        private RecordingSet[] GetRecordings(List<EventRecord> eventRecords)
        {
            int len = eventRecords.Count;
            int startRecordingIndex = 0;
            List<RecordingSet> recordings = new List<RecordingSet>(1000);

            for (int i = 0; i < len; i++)
            {
                EventRecord thisRecord = eventRecords[i];
                if (thisRecord.EventTypeLogRecord == LogRecordFormats.ModeChangeRecord)
                {
                    if (thisRecord.Details.Equals("Started recording", StringComparison.InvariantCultureIgnoreCase))
                    {
                        startRecordingIndex = i;
                    }
                    else if (thisRecord.Details.Equals("Stopped recording", StringComparison.InvariantCultureIgnoreCase))
                    {
                        recordings.Add(new RecordingSet( startRecordingIndex, eventRecords[startRecordingIndex].TimeMsFromMidnight, i, thisRecord.TimeMsFromMidnight));
                    }
                }
            }
            return recordings.ToArray();
        }

        /// <summary>
        /// Collects a (file index, time) entry, in row order, for each row whose details give a
        /// file index.
        /// </summary>
        private FileStart[] GetFileStartTimes (List<EventRecord> eventRecords)
        {
            List<FileStart> fileStartTimes = new List<FileStart>(50000);

            for (int i = 0; i < eventRecords.Count; i++)
            {
                EventRecord thisRecord = eventRecords[i];
                int fileNumberTemp = GetFileIndex(thisRecord.Details);
                if (fileNumberTemp >= 0)
                {
                    fileStartTimes.Add(new FileStart(fileNumberTemp, thisRecord.TimeMsFromMidnight));
                }
            }

            return fileStartTimes.ToArray();
        }


        /// <summary>
        /// Returns the number after the delimiter in the first ';' segment that contains "File
        /// index", or -1 when there is none. For example, "Mode;File index:7;x" in the old format
        /// gives 7. A number that fails to parse yields 0, since TryParse sets its output to 0 on
        /// failure.
        /// </summary>
        private int GetFileIndex(string erDetails)
        {
            const string QUERY = "File index";

            if (erDetails is null)
            {
                return -1;
            }

            // The file index value is the last reliable place to get the file number in a file collection
            if (!erDetails.Contains(QUERY))
            {
                return -1;
            }

            var details = erDetails.Split(';');

            for (int j = 0; j < details.Length; j++)
            {
                if (details[j].Contains(QUERY))
                {
                    char fileIndexDelimiter = (FileFormat == FileType.OldFileEventLogFile) ? ':' : '=';

                    string fileIndex = details[j].Split(fileIndexDelimiter)[1];
                    int.TryParse(fileIndex, out int fileIndexInt);

                    return fileIndexInt;
                }
            }

            return -1;
        }

        /// <summary>
        /// Splits the details at semicolons into pieces near maxCharsInLine characters. The first
        /// piece stays in er and the rest become "...Continued" rows that copy its time and
        /// FileIndex. Pieces are appended to the given list, which is then returned. Details with
        /// no semicolon are added whole.
        /// </summary>
        private List<EventRecord> SplitEventRecord(EventRecord er, int count, int maxCharsInLine, List<EventRecord> eventRecordsTemp)

        {
            string temp = er.Details;
            string separator = ";";
            List<int> semicolons = temp.AllIndexesOf(separator);
            if (semicolons.Count == 0)
            {
                eventRecordsTemp.Add(er);
                return eventRecordsTemp;
            }

            // Treats 0 and the last character as extra boundaries. For example, 250 characters
            // with semicolons at 60, 130 and 190 give boundaries [0, 60, 130, 190, 249].
            semicolons.Insert(0, 0);
            // Text after the last semicolon ends the last piece.
            if (!temp.EndsWith(separator))
            {
                semicolons.Add(temp.Length - 1);
            }
            int j = 0, k = 0;
            do
            {
                j++;
            } while (semicolons[j] - semicolons[k] < maxCharsInLine && j < semicolons.Count - 1);

            // Steps back one boundary when the piece overshot, unless that would leave it empty. A
            // run longer than the limit between two semicolons therefore stays in one piece.
            if (j - 1 > k && semicolons[j] - semicolons[k] > maxCharsInLine)
                j--;

            int length = semicolons[j] - semicolons[k];
            // Tracing the example with a limit of 100: j reaches 130, steps back to 60, and the
            // first piece is characters 0 to 60, so 61 characters including the semicolon.
            er.Details = er.Details.Substring(semicolons[k], length + 1);
            eventRecordsTemp.Add(er);
            k = j;

            while (k < semicolons.Count - 1)
            {
                EventRecord newEventRecord = new EventRecord();
                do
                {
                    j++;
                } while (semicolons[j] - semicolons[k] < maxCharsInLine && j < semicolons.Count - 1);
                if (j - 1 > k && semicolons[j] - semicolons[k] > maxCharsInLine)
                    j--;

                length = semicolons[j] - semicolons[k];

                newEventRecord.EventType = "...Continued";
                newEventRecord.EventTypeLogRecord = er.EventTypeLogRecord;
                newEventRecord.TimeMsFromMidnight = er.TimeMsFromMidnight;
                newEventRecord.TimeStamp = er.TimeStamp;
                newEventRecord.TimeSource = er.TimeSource;
                newEventRecord.FileIndex = er.FileIndex;
                // Later pieces start after the previous semicolon. In the example they are
                // characters 61 to 130, 131 to 190 and 191 to 249, which adds up to all 250
                // characters.
                newEventRecord.Details = temp.Substring(semicolons[k] + 1, length);
                eventRecordsTemp.Add(newEventRecord);
                k = j;
            }

            return eventRecordsTemp;
        }

        #endregion

        #endregion
    }
}
