/*
 * Builds recordings the samples lack, either by patching bytes of the sample LOG.NLE or by writing
 * new block files with SampleRecordingWriter, and reads them back the way the export does. Read
 * runs ExtractEvents on the shared EventRecordSet. For a .DF1 set it then sorts the events by time
 * over a NewFileCollection set up for the same paths. The tests check the event types, details and
 * time order of the rows that result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SampleRecordings;
using Xunit;
using static SampleRecordings.SampleRecordingWriter;

namespace Event_File_Reader_9_2.Tests
{
    /// <summary>
    /// Records that the sample recordings do not hold, read the way the command-line export reads
    /// them: ExtractEvents, then SortEventsByTime for the new format.
    /// </summary>
    public class ParserTests
    {
        private static List<EventRecord> Read(string[] files)
        {
            EventRecordSet set = EventRecordSet.GetInstance;
            Assert.Equal(ErrorStatus.Ok, set.ExtractEvents(files.ToList(), new ErrorCodeClass()).ErrorStatus);
            if (files[0].EndsWith(".DF1"))
            {
                var collection = new NewFileCollection();
                Assert.Equal(0, collection.SetUpFileCollection(files, ProgramRunType.Dll));
                set.SortEventsByTime(collection);
            }
            // Skip(1) leaves out the first row of EventRecords, so the tests index from the first
            // event read.
            return set.EventRecords.Skip(1).ToList();
        }

        /// <summary>
        /// The sample LOG.NLE with patch applied at the type byte of its first record of type.
        /// </summary>
        private static string[] OldLogWith(char type, Action<byte[], int> patch)
        {
            string path = Path.Combine(TestFiles.WriteSamples(), OldLogFileName);
            byte[] log = File.ReadAllBytes(path);
            // Finds the first index whose byte is type and whose next byte is 0x1D, and hands that
            // index to patch. The patched bytes then overwrite the log in a fresh sample folder.
            patch(log, Enumerable.Range(0, log.Length - 1).First(i => log[i] == type && log[i + 1] == 0x1D));
            File.WriteAllBytes(path, log);
            return new[] { path };
        }

        private static string[] NewSet(params byte[][] files)
        {
            string folder = TestFiles.NewFolder();
            string[] names = { EventFileName, FirstDataFileName, SecondDataFileName };
            for (int i = 0; i < files.Length; i++)
            {
                File.WriteAllBytes(Path.Combine(folder, names[i]), files[i]);
            }
            // Writes the arrays under the event file name, then the two data file names, in that
            // order. It returns only the paths it wrote, so a single array gives an event file
            // alone.
            return names.Take(files.Length).Select(x => Path.Combine(folder, x)).ToArray();
        }

        private static byte[] Mode(uint ms, bool start)
        {
            // For a start, the recording flag appears only in the fourth ModeChange argument; for
            // a stop, only in the second. The mode itself stays FlightMode both times.
            return NewRecord('M', ms, ModeChange(FlightMode, start ? (byte)0 : RecordingFlag, FlightMode, start ? RecordingFlag : (byte)0));
        }

        [Fact]
        public void OldLogReadsStimulusContinuationWithoutTextOneParameterAndLogWithoutFileStart()
        {
            List<EventRecord> stimulus = Read(OldLogWith('M', (log, at) =>
            {
                log[at] = (byte)'S';
                // The first M record becomes S, and 0x0121 goes into the ushort two bytes before
                // its type byte.
                BitConverter.GetBytes((ushort)0x0121).CopyTo(log, at - 2);
            }));
            Assert.Contains("Electrode1 = 1; Electrode2 = 2;", stimulus.Single(x => x.EventType == "Stimulus").Details);

            List<EventRecord> continuation = Read(OldLogWith('T', (log, at) => log[at] = (byte)'A'));
            Assert.Equal(FreeTextContinuation, continuation.Single(x => x.EventType == "Continuation record").Details.Trim());

            // Only the first parameter row is left; the rest of the payload is padding.
            List<EventRecord> oneParameter = Read(OldLogWith('N', (log, at) =>
            {
                // Overwrites 26 bytes, from at+8 through at+33, with 0xFF.
                for (int i = at + 8; i < at + 34; i++)
                {
                    log[i] = 0xFF;
                }
            }));
            Assert.Equal("Sampling Period = 800us; ", oneParameter.Single(x => x.EventType == "Recording parameters").Details);

            // With its first F record turned into A, the log still reads to 17 rows.
            List<EventRecord> noFileStart = Read(OldLogWith('F', (log, at) => log[at] = (byte)'A'));
            Assert.Equal(17, noFileStart.Count);
        }

        [Fact]
        public void DataFilesGoOnceAfterTheirRecordingStartAcrossMidnight()
        {
            string[] files = NewSet(
                BuildBlockFile(Mode(Ms(23, 50, 0, 0), true), Mode(Ms(23, 52, 0, 0), false), Mode(Ms(23, 58, 0, 0), true),
                    NewRecord('L', Ms(23, 59, 0, 0), UShort(1)), Mode(Ms(23, 59, 30, 0), false), Mode(Ms(0, 2, 0, 0), true), Mode(Ms(0, 5, 0, 0), false)),
                BuildBlockFile(Mode(Ms(23, 50, 0, 0), true), NewRecord('F', Ms(23, 50, 0, 0), FileStart(0)), NewRecord('I', Ms(23, 51, 0, 0), new byte[] { 0, 1 }),
                    Mode(Ms(23, 52, 0, 0), false), Mode(Ms(23, 58, 0, 0), true), NewRecord('I', Ms(23, 58, 30, 0), new byte[] { 0, 0 }), Mode(Ms(23, 59, 30, 0), false)),
                BuildBlockFile(NewRecord('F', Ms(0, 3, 0, 0), FileStart(1)), NewRecord('L', Ms(0, 4, 0, 0), UShort(0))));

            List<EventRecord> records = Read(files);

            // A file start takes two rows.
            uint[] expected = { Ms(23, 50, 0, 0), Ms(23, 50, 0, 0), Ms(23, 50, 0, 0), Ms(23, 51, 0, 0), Ms(23, 58, 30, 0), Ms(23, 52, 0, 0),
                Ms(23, 58, 0, 0), Ms(23, 59, 0, 0), Ms(23, 59, 30, 0), Ms(0, 2, 0, 0), Ms(0, 3, 0, 0), Ms(0, 3, 0, 0), Ms(0, 4, 0, 0), Ms(0, 5, 0, 0) };
            // The first data file's rows follow its 23:50 recording start as one block, so its
            // 23:58:30 row comes before the 23:52 stop. The second file's rows follow the start at
            // 0:02, after midnight, and come before the 0:05 stop.
            Assert.Equal(expected.Select(x => (double)x), records.Select(x => x.TimeMsFromMidnight));
        }

        [Fact]
        public void LongTextJoinedAcrossAnotherRecordAndParametersWithoutFileStartKeepEveryRow()
        {
            const string text = "Mouse 7 placed in the arena and the door closed; lights dimmed; ";
            const string continuation = "tone played twice; lever pressed three times by the mouse;";
            string[] files = NewSet(BuildBlockFile(
                NewRecord('T', Ms(9, 0, 0, 0), System.Text.Encoding.UTF8.GetBytes(text)),
                NewRecord('L', Ms(9, 1, 0, 0), UShort(1)),
                NewRecord('D', Ms(9, 2, 0, 0), System.Text.Encoding.UTF8.GetBytes(continuation)),
                NewRecord('N', Ms(9, 3, 0, 0), Enumerable.Repeat((byte)0xFF, 6).ToArray())));

            // The L record between the T and D records does not split them: the D text becomes the
            // ...Continued row right after Free text. The N record, which holds only padding,
            // still gives a Recording parameters row.
            List<EventRecord> records = Read(files);

            Assert.Equal(new[] { "Free text", "...Continued", "Red-LED event", "Recording parameters" }, records.Select(x => x.EventType));
            Assert.Equal(text + continuation, records[0].Details + records[1].Details);
        }
    }
}
