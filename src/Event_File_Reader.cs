/*
 * Value types that mark positions in a sequence of events: a start and stop pair of event indexes
 * with their timestamps, a single stop point, and a file index with its start time. Every property
 * has a private setter, so values are fixed by the constructors. The two string constants hold the
 * event text that marks where recording starts and stops.
 */
using System.Data.Sql;
using System.Windows.Forms;

    
namespace Event_File_Reader_9_2
{
    /// <summary>
    /// struct to identify start and end of recording data
    /// </summary>
    public struct RecordingSet
    {
        public int StartRecordingIndex { get; private set; }
        public double StartRecordingTimestamp { get; private set; }
        public int EndRecordingIndex { get; private set; }
        public double EndRecordingTimestamp { get; private set; }

        /// <summary>
        /// Being const, these strings belong to the type rather than to each instance, so they can
        /// be read as RecordingSet.startRecordingString without creating a value.
        /// </summary>
        public const string startRecordingString = "Started recording";
        public const string endRecordingString = "Stopped recording";

        /// <summary>
        /// The stop arguments fill the End properties, so the stop index and timestamp are read
        /// back as EndRecordingIndex and EndRecordingTimestamp.
        /// </summary>
        public RecordingSet(int startRecordingIndex, double startRecordingTimestamp, int stopRecordingIndex, double stopRecordingTimestamp)
        {
            StartRecordingIndex = startRecordingIndex;
            StartRecordingTimestamp = startRecordingTimestamp;
            EndRecordingIndex = stopRecordingIndex;
            EndRecordingTimestamp = stopRecordingTimestamp;
        }

    }

    /// <summary>
    /// struct to identify end of recording data
    /// </summary>
    public struct EndRecording
    {
        public int EventIndex { get; private set; }
        public double Timestamp { get; private set; }
        public EndRecording(int eventIndex, double timeMsFromMidnight) { EventIndex = eventIndex; Timestamp = timeMsFromMidnight; }
    }

    /// <summary>
    /// struct to identify start of each file
    /// </summary>
    public struct FileStart
    {
        public int FileIndex { get; private set; }
        public double FileStartTime { get; private set; }
        public FileStart(int fileIndex, double fileStartTime) { FileIndex = fileIndex; FileStartTime = fileStartTime; }
    }


}
