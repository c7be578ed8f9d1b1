/*
 * Builds a new list of the same length with one new EventRecord per entry, in the same order. Each
 * copy gets the original's seven values through UpdateEventRecord, plus EventTypeLogRecord.
 */
using System.Collections.Generic;

namespace Event_File_Reader_9_2
{
    static class DeepCopyEventRecords
    {
        public static List<EventRecord> CopyEventRecords(List<EventRecord> eventRecords)
        {
            // Capacity is preset to the source count, so adding the copies does not grow the list.
            List<EventRecord> eventRecordsCopy = new List<EventRecord>(eventRecords.Count);

            for (int i = 0; i < eventRecords.Count; i++)
            {
                EventRecord eventRecord = eventRecords[i];
                EventRecord eventRecordClone = new EventRecord();
                eventRecordClone.UpdateEventRecord(eventRecord.EventNumber,
                    eventRecord.TimeStamp, eventRecord.TimeMsFromMidnight,
                    eventRecord.TimeSource, eventRecord.FileIndex,
                    eventRecord.EventType, eventRecord.Details);
                // EventTypeLogRecord is not among UpdateEventRecord's arguments, so it is copied
                // on its own here.
                eventRecordClone.EventTypeLogRecord = eventRecord.EventTypeLogRecord;

                eventRecordsCopy.Add(eventRecordClone);
            }
            return eventRecordsCopy;
        }
    }
}
