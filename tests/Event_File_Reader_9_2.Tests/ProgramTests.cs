/*
 * Runs the built program under mono through TestFiles.RunProgram, feeding typed answers on
 * standard input, and checks exit codes, printed messages and the CSV written. Settings.ini beside
 * the assembly is deleted before each export test, so none starts from saved settings.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Event_File_Reader_9_2.Tests
{
    /// <summary>
    /// The program run from the command line, as a user runs it.
    /// </summary>
    public class ProgramTests
    {
        private static void DeleteSettingsFile()
        {
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(EventRecordSet).Assembly.Location), "Settings.ini"));
        }

        [Fact]
        public void OldLogExportsToCsvAndKeepsAnExistingFileWhenTheUserDeclines()
        {
            string folder = TestFiles.WriteSamples();
            string csv = Path.Combine(folder, "old.csv");
            DeleteSettingsFile();

            // The arguments are the log and the CSV path, and "y\n" answers any prompt.
            int exitCode = TestFiles.RunProgram("y\n", out string output, Path.Combine(folder, "LOG.NLE"), csv);

            Assert.Equal(0, exitCode);
            Assert.Contains("File written successfully.", output);
            string[] lines = File.ReadAllLines(csv);
            Assert.StartsWith("General information", lines[0]);
            Assert.Equal("Event number, Time stamp, Time (ms from midnight), Time source, Event type, details", lines[1]);
            // The second line carries the column headings, and rows follow as number, time stamp,
            // ms from midnight, source, type and details.
            Assert.Contains("2,10:00:10:000,36010000,Logger,Free text,Mouse 7 placed in arena and door closed.", lines);
            Assert.Contains(lines, x => x.EndsWith("Digital in rising edge on pin number 1. Event name: Pin1Event; Digital in falling edge on pin number 2. Event name: Pin2Event;"));
            Assert.EndsWith(",Information,Data buffer is nearly full", lines.Last());

            // This run uses the same path again, now with tab and the answer n. The program prints
            // File not written, and the file keeps its comma-separated lines.
            exitCode = TestFiles.RunProgram("n\n", out output, Path.Combine(folder, "LOG.NLE"), csv, "tab");

            Assert.Equal(0, exitCode);
            Assert.Contains("File not written.", output);
            Assert.Equal(lines, File.ReadAllLines(csv));
        }

        [Fact]
        public void NewSetExportsTheDataFilesWithinTheRecordingWithTabs()
        {
            // A folder whose name holds "event" must not make the data files count as event files.
            string folder = TestFiles.WriteSamples("events");
            string csv = Path.Combine(folder, "new.csv");
            DeleteSettingsFile();

            // The arguments are the three set paths, then the CSV and tab.
            int exitCode = TestFiles.RunProgram("y\n", out string output, TestFiles.NewSet(folder).Concat(new[] { csv, "tab" }).ToArray());

            Assert.Equal(0, exitCode);
            // Skip(2) drops the two heading lines, and every row must split into exactly six
            // tab-separated fields.
            string[][] rows = File.ReadAllLines(csv).Skip(2).Select(x => x.Split('\t')).ToArray();
            Assert.All(rows, x => Assert.Equal(6, x.Length));
            int started = Array.FindIndex(rows, x => x[5] == "Started recording");
            int firstFile = Array.FindIndex(rows, x => x[5].Contains("File index = 000"));
            int secondFile = Array.FindIndex(rows, x => x[5].Contains("File index = 001"));
            // The recording start comes before the row for file index 000, which comes before 001,
            // and the last row is event 17, Stopped recording.
            Assert.True(started >= 0 && started < firstFile && firstFile < secondFile);
            Assert.Equal(new[] { "17", "Stopped recording" }, new[] { rows.Last()[0], rows.Last()[5] });
            Assert.Single(rows, x => x[5] == "Started recording");
            Assert.Contains(rows, x => x[5].EndsWith("Last file written = 1"));
        }

        [Fact]
        public void ExportThatCannotWriteItsCsvExitsWithItsErrorStatus()
        {
            string folder = TestFiles.WriteSamples();
            string csv = Path.Combine(folder, "missing", "out.csv");

            int exitCode = TestFiles.RunProgram("y\n", out string output, Path.Combine(folder, "LOG.NLE"), csv);

            Assert.Equal((int)ErrorStatus.FailedToWriteToCSV, exitCode);
            Assert.Contains("Failed to write file to CSV.", output);
            // A new-format set writing to the same missing folder fails with the same exit code.
            Assert.Equal((int)ErrorStatus.FailedToWriteToCSV, TestFiles.RunProgram("y\n", out output, TestFiles.NewSet(folder).Concat(new[] { csv }).ToArray()));
        }

        [Fact]
        public void OtherExtensionPrintsAnErrorAndExitsWithThree()
        {
            int exitCode = TestFiles.RunProgram("", out string output, "x.txt");

            Assert.Equal(3, exitCode);
            Assert.Contains("does not have a valid extension", output);
        }
    }
}
