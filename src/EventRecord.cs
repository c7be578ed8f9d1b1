/*
 * Holds one decoded event: the text and number fields that CSVWriter writes as one row, plus its
 * record type and the index of its source file. UpdateEventRecord fills the row fields and
 * FileIndex in one call, while Header and EventTypeLogRecord are set separately through their
 * properties.
 */
using System;

namespace Event_File_Reader_9_2
{ 
    [Serializable]
    class EventRecord
    {
        internal string Header { get; set; }
        internal decimal EventNumber { get; set; }
        internal string TimeStamp { get; set; }
        internal double TimeMsFromMidnight { get; set; }
        internal string TimeSource { get; set; }
        internal string EventType { get; set; }
        internal string Details { get; set; }
        internal LogRecordFormats EventTypeLogRecord { get; set; }
        internal int FileIndex { get; set; }

        internal void UpdateEventRecord(decimal eventNumber, string timeStamp, double timeMsFromMidnight, string timeSource,
            int fileIndex, string eventType, string details)
        {

            EventNumber = eventNumber;
            TimeStamp = timeStamp;
            TimeMsFromMidnight = timeMsFromMidnight;
            TimeSource = timeSource;
            FileIndex = fileIndex;
            EventType = eventType;
            Details = details;
        }
    }
}
