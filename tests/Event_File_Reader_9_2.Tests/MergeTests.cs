/*
 * Merges the two data files of a sample set into one .DF1 file and checks that it loads to the
 * same records as the inputs loaded together. Three paths are covered: the console-reporting
 * DllInterfaceFunctions.CompressFiles, its progress-window variant on the message-loop thread, and
 * EFRMatlabFunctions.CompressFiles with its WriteFileLoaded event. Merges end in the background,
 * so each test waits for IsCompleted or isTaskRunning before it loads anything.
 * FileCompressor.ProcessFiles is also called directly, once with an IProgress that cancels on its
 * first report and once each with inputs that give error statuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Event_File_Reader_9_2.Tests
{
    /// <summary>
    /// Merging many .DF1 files into one, through DllInterfaceFunctions, EFRMatlabFunctions and
    /// FileCompressor.
    /// </summary>
    public class MergeTests
    {
        /// <summary>
        /// Loads the files as one set and returns each record as its six fields joined with "|", so
        /// two loads compare as plain string lists. The count and the indexed records are read from
        /// that same load, so these calls must stay in this order.
        /// </summary>
        private static List<string> LoadedRecords(params string[] files)
        {
            Assert.Equal(0, DllInterfaceFunctions.LoadFiles(files));
            int count = 0;
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            var records = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string[] record = new string[6];
                DllInterfaceFunctions.GetIndexedRecord(i, record);
                records.Add(string.Join("|", record));
            }
            return records;
        }

        /// <summary>
        /// Fails with "timed out" if the merge has not ended within PumpUntil's 60 seconds.
        /// </summary>
        private static void WaitForMerge()
        {
            TestFiles.PumpUntil(() => DllInterfaceFunctions.IsCompleted);
        }

        [Fact]
        public void MergedFileLoadsLikeItsInputs()
        {
            string folder = TestFiles.WriteSamples();
            // Skip(1) drops EVENT000.DF1, leaving NEUR0000.DF1 and NEUR0001.DF1 as the inputs.
            string[] dataFiles = TestFiles.NewSet(folder).Skip(1).ToArray();
            string merged = Path.Combine(folder, "merged", "NEUR.DF1");
            Directory.CreateDirectory(Path.GetDirectoryName(merged));
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Console output goes to a synchronized writer so that lines written from several
            // threads land whole. The finally block puts the old writer back for later tests.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                // A return of 0 means the merge was accepted, but it ends later, hence the wait.
                Assert.Equal(0, DllInterfaceFunctions.CompressFiles(dataFiles, merged));
                WaitForMerge();
                // The progress lines are posted to the thread pool, so they may come in any order.
                TestFiles.PumpUntil(() => output.ToString().Contains("File 1 loaded") && output.ToString().Contains("File 2 loaded"));
            }
            finally
            {
                Console.SetOut(console);
            }

            // A cancel that comes after the merge has ended reaches none of the loads that follow.
            DllInterfaceFunctions.Cancel();
            Assert.Equal(LoadedRecords(dataFiles), LoadedRecords(merged));
        }

        [Fact]
        public void MergeWithProgressWindowAndFromScripts()
        {
            string folder = TestFiles.WriteSamples();
            string[] dataFiles = TestFiles.NewSet(folder).Skip(1).ToArray();
            string shown = Path.Combine(folder, "merged", "NEURSHOWN.DF1");
            string script = Path.Combine(folder, "merged", "NEURSCRIPT.DF1");
            Directory.CreateDirectory(Path.GetDirectoryName(shown));
            var filesLoaded = new List<int>();
            TestFiles.RunOnUiThread(() =>
            {
                // The final true asks for a ProgressForm. The test waits for the form to open, for
                // the merge to end and for the form to close, and it can pump messages because
                // this body runs on the message-loop thread.
                Assert.Equal(0, DllInterfaceFunctions.CompressFiles(dataFiles, shown, null, true));
                TestFiles.PumpUntil(() => System.Windows.Forms.Application.OpenForms.OfType<ProgressForm>().Any());
                WaitForMerge();
                TestFiles.PumpUntil(() => !System.Windows.Forms.Application.OpenForms.OfType<ProgressForm>().Any());

                using (var matlab = new EFRMatlabFunctions())
                {
                    matlab.WriteFileLoaded += (sender, e) => filesLoaded.Add(e.number);
                    Assert.Equal(0, matlab.CompressFiles(dataFiles, script));
                    // Waits for both the task to end and both files to be reported, so the order
                    // check below sees the full list.
                    TestFiles.PumpUntil(() => !matlab.isTaskRunning && filesLoaded.Count == 2);
                }
                return Task.CompletedTask;
            });

            Assert.Equal(new[] { 1, 2 }, filesLoaded);
            List<string> expected = LoadedRecords(dataFiles);
            Assert.Equal(expected, LoadedRecords(shown));
            Assert.Equal(expected, LoadedRecords(script));
        }

        /// <summary>
        /// Cancels as soon as the first file is reported.
        /// </summary>
        private sealed class CancelOnFirstFile : IProgress<int>
        {
            internal readonly CancellationTokenSource Source = new CancellationTokenSource();
            internal readonly List<int> Reports = new List<int>();

            /// <summary>
            /// Records the value and cancels at once, so the merge sees the token cancelled right
            /// after its first report.
            /// </summary>
            public void Report(int value)
            {
                Reports.Add(value);
                Source.Cancel();
            }
        }

        [Fact]
        public void CancelledMergeStopsBetweenFilesAndErrorsAreReported()
        {
            string folder = TestFiles.WriteSamples();
            string[] dataFiles = TestFiles.NewSet(folder).Skip(1).ToArray();
            string merged = Path.Combine(folder, "NEURMERGED.DF1");
            var progress = new CancelOnFirstFile();

            int status = new FileCompressor(dataFiles, merged).ProcessFiles(progress, progress.Source.Token);

            Assert.Equal((int)ErrorStatus.Canceled, status);
            // The first report, 0, cancels the token. One more report, -1, follows before
            // ProcessFiles returns Canceled, and no merged file is left on disk.
            Assert.Equal(new[] { 0, -1 }, progress.Reports);
            Assert.False(File.Exists(merged));

            // Overwrites the second data file with 4096 zero bytes, which gives
            // NoBlockHeadersFound.
            File.WriteAllBytes(Path.Combine(folder, "NEUR0002.DF1"), new byte[4096]);
            Assert.Equal((int)ErrorStatus.NoBlockHeadersFound,
                new FileCompressor(new[] { dataFiles[0], Path.Combine(folder, "NEUR0002.DF1") }, merged).ProcessFiles(null, CancellationToken.None));
            Assert.Equal((int)ErrorStatus.InputFileNotFound,
                new FileCompressor(new[] { Path.Combine(folder, "NEUR0009.DF1") }, merged).ProcessFiles(null, CancellationToken.None));

            // A merge that ends before it starts gives its error at once and counts as completed.
            Assert.Equal((int)ErrorStatus.InvalidFileCollection, DllInterfaceFunctions.CompressFiles(new[] { Path.Combine(folder, "LOG.NLE") }, merged));
            Assert.True(DllInterfaceFunctions.IsCompleted);
            // A one-letter output name makes CompressFiles throw instead of returning a status,
            // and IsCompleted still reads true afterwards.
            Assert.Throws<ArgumentOutOfRangeException>(() => DllInterfaceFunctions.CompressFiles(dataFiles, Path.Combine(folder, "N")));
            Assert.True(DllInterfaceFunctions.IsCompleted);
        }
    }
}
