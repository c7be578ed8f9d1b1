/*
 * Calls the library in two forms. Static DllInterfaceFunctions return integer status codes and
 * fill caller-supplied arrays. An EFRMatlabFunctions instance loads in the background, is polled
 * for completion and throws on bad requests. Both read the same records, so each load replaces
 * what the previous one left, and a canceled load keeps the earlier records. Culture changes and
 * static event subscriptions are undone in finally blocks, because they outlive a single test on
 * the same thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Event_File_Reader_9_2.Tests
{
    /// <summary>
    /// The calls other programs make through DllInterfaceFunctions and EFRMatlabFunctions.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// GetIndexedRecord fills a six-string array for a zero-based index and returns 0. The
        /// helper fails the test on any other status.
        /// </summary>
        private static string[] Record(int index)
        {
            string[] record = new string[6];
            Assert.Equal(0, DllInterfaceFunctions.GetIndexedRecord(index, record));
            return record;
        }

        [Fact]
        public void DllReadsOldLogAndNewSet()
        {
            string folder = TestFiles.WriteSamples();
            int count = 0;
            float[] values = new float[100];
            double ms = 0;

            Assert.Equal(0, DllInterfaceFunctions.LoadFiles(new[] { Path.Combine(folder, "LOG.NLE") }));
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            // The caller supplies a 100-float array that is filled in place. For the old log, its
            // fourth value is the ADC resolution 0.195.
            DllInterfaceFunctions.GetFileEventValues(ref values);
            Assert.Equal(17, count);
            Assert.Equal(new[] { "2", "Free text", "10:00:10:000", "36010000", "Logger", "Mouse 7 placed in arena and door closed." }, Record(2));
            Assert.Equal(new[] { 1f, 1f, 4f, 0.195f }, new[] { values[0], values[1], values[2], values[3] });
            string header = null;
            Assert.Equal(0, DllInterfaceFunctions.GetHeader(ref header));
            Assert.StartsWith("General information", header);

            var filesLoaded = new List<int>();
            EventHandler<FileLoadedEventArgs> handler = (sender, e) => filesLoaded.Add(e.number);
            DllInterfaceFunctions.WriteFileLoaded += handler;
            try
            {
                // WriteFileLoaded is static, so the handler is removed in finally. It reports
                // files 1, 2 and 3 of the three-file set.
                Assert.Equal(0, DllInterfaceFunctions.LoadFiles(TestFiles.NewSet(folder)));
            }
            finally
            {
                DllInterfaceFunctions.WriteFileLoaded -= handler;
            }
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            values = new float[100];
            DllInterfaceFunctions.GetFileEventValues(ref values);
            Assert.Equal(new[] { 1, 2, 3 }, filesLoaded);
            Assert.Equal(22, count);
            Assert.Equal("Started recording", Record(5)[5]);
            Assert.Equal("Stopped recording", Record(21)[5]);
            // Timestamps are one-based: with 22 records, events 1 and 22 are valid, while
            // GetIndexedRecord treats 22 as out of range. A failed call maps to -1 so the
            // comparison fails.
            Assert.Equal(0, DllInterfaceFunctions.GetTimestampOfEvent(1, ref ms));
            Assert.Equal(SampleRecordings.SampleRecordingWriter.RecordingStopMs, DllInterfaceFunctions.GetTimestampOfEvent(22, ref ms) == 0 ? ms : -1);
            Assert.Equal(new[] { 0f, 16f, 800f, 2024f, 3f, 15f }, new[] { values[1], values[2], values[3], values[15], values[16], values[17] });

            string file = TestFiles.NewSet(folder)[0];
            // ParseBytes loads one file from its bytes and name, replacing the 22 records with
            // that file's 7.
            Assert.Equal(0, DllInterfaceFunctions.ParseBytes(File.ReadAllBytes(file), file));
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            Assert.Equal(7, count);
        }

        [Fact]
        public void DllWrongCallsReturnTheirErrorCodes()
        {
            string folder = TestFiles.WriteSamples();
            int count = 0;
            Assert.Equal(0, DllInterfaceFunctions.LoadFiles(TestFiles.NewSet(folder)));
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, ModifyDecimalDelimiter(1) makes record fields use a comma and 0 returns
            // them to a period. The culture is restored in finally for later tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0, DllInterfaceFunctions.ModifyDecimalDelimiter(1));
                Assert.Equal("1,1", Record(1)[0]);
                Assert.Equal(0, DllInterfaceFunctions.ModifyDecimalDelimiter(0));
                Assert.Equal("1.1", Record(1)[0]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // count is one past the last zero-based index, so it is rejected just like -1. A
            // five-element buffer is rejected as the wrong size.
            Assert.Equal((int)ErrorStatus.InvalidRecordRequest, DllInterfaceFunctions.GetIndexedRecord(count, new string[6]));
            Assert.Equal((int)ErrorStatus.InvalidRecordRequest, DllInterfaceFunctions.GetIndexedRecord(-1, new string[6]));
            Assert.Equal((int)ErrorStatus.IncorrectBufferSize, DllInterfaceFunctions.GetIndexedRecord(0, new string[5]));
            Assert.Equal((int)ErrorStatus.InvalidDelimiter, DllInterfaceFunctions.ModifyDecimalDelimiter(7));
            Assert.Equal((int)ErrorStatus.InvalidFileCollection, DllInterfaceFunctions.LoadFiles(new[] { Path.Combine(folder, "x.txt") }));
            Assert.Equal((int)ErrorStatus.InputFileNotFound, DllInterfaceFunctions.LoadFiles(new[] { Path.Combine(folder, "NONE.NLE") }));
            Assert.StartsWith("Error: The record you have requested is out of range.", DllInterfaceFunctions.GetErrorAsString(7));
        }

        [Fact]
        public void DllFileValuesKeepTheirPeriodDecimalsUnderACommaCulture()
        {
            string folder = TestFiles.WriteSamples();
            foreach (string[] files in new[] { new[] { Path.Combine(folder, "LOG.NLE") }, TestFiles.NewSet(folder) })
            {
                Assert.Equal(0, DllInterfaceFunctions.LoadFiles(files));
                float[] values = new float[100];
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // The load runs under the usual culture and only the call returning the values
                // runs under de-DE. 0.195 must still come back for both the old log and the new
                // set.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    DllInterfaceFunctions.GetFileEventValues(ref values);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                // ADC Resolution = 0.195
                Assert.Contains(0.195f, values);
            }
        }

        [Fact]
        public void MatlabLoadsSetInBackgroundWithProgress()
        {
            string folder = TestFiles.WriteSamples();
            var filesLoaded = new List<int>();
            // A caller with a message loop, which is where the progress reports arrive.
            TestFiles.RunOnUiThread(() =>
            {
                using (var matlab = new EFRMatlabFunctions())
                {
                    // Initialize comes before each load. LoadFiles returns 0 at once and the set
                    // loads in the background. Progress reports reach the handler through the
                    // message loop, so the test pumps until the task is finished and all three
                    // have arrived.
                    matlab.Initialize();
                    matlab.WriteFileLoaded += (sender, e) => filesLoaded.Add(e.number);

                    Assert.Equal(0, matlab.LoadFiles(TestFiles.NewSet(folder)));
                    TestFiles.PumpUntil(() => matlab.IsTaskFinished() == 1 && filesLoaded.Count == 3);

                    Assert.Equal(22, matlab.GetNumberOfRecords());
                    Assert.Equal("Startup", matlab.GetIndexedRecord(0)[1]);
                    float[] values = matlab.GetFileEventValues();
                    Assert.Equal(new[] { 1f, 0f, 2f, 16f, 3f, 800f }, new[] { values[0], values[1], values[2], values[3], values[4], values[5] });
                    // Unlike the static API, bad requests throw: an index equal to the count gives
                    // ArgumentOutOfRangeException and an unknown delimiter a plain Exception. An
                    // invalid file list still returns a status code.
                    Assert.Throws<ArgumentOutOfRangeException>(() => matlab.GetIndexedRecord(22));
                    Assert.Throws<Exception>(() => matlab.ModifyDecimalDelimiter(7));
                    Assert.Equal(3, matlab.LoadFiles(new[] { Path.Combine(folder, "x.txt") }));

                    // An old-format log loads at once, and a poll then finds it finished.
                    matlab.Initialize();
                    Assert.Equal(0, matlab.LoadFiles(new[] { Path.Combine(folder, "LOG.NLE") }));
                    Assert.Equal(1, matlab.IsTaskFinished());
                }
                return Task.CompletedTask;
            });
            // The old-format load added no file reports, so the list holds only 1, 2 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, filesLoaded);
        }

        [Fact]
        public void MatlabCanceledLoadIsNotReportedAsFinished()
        {
            string folder = TestFiles.WriteSamples();
            // The static load of the old log fills the shared records with 17 before the canceled
            // load starts.
            Assert.Equal(0, DllInterfaceFunctions.LoadFiles(new[] { Path.Combine(folder, "LOG.NLE") }));
            TestFiles.RunOnUiThread(() =>
            {
                using (var matlab = new EFRMatlabFunctions())
                {
                    // Raised on the loading thread after each file, so the load stops after the first.
                    EventHandler<FileLoadedEventArgs> cancel = (sender, e) => matlab.Cancel();
                    EventRecordSet.GetInstance.FileLoaded += cancel;
                    try
                    {
                        matlab.Initialize();
                        Assert.Equal(0, matlab.LoadFiles(TestFiles.NewSet(folder)));
                        // isTaskRunning is polled rather than IsTaskFinished, which stays 0 for a
                        // canceled load.
                        TestFiles.PumpUntil(() => !matlab.isTaskRunning);
                    }
                    finally
                    {
                        EventRecordSet.GetInstance.FileLoaded -= cancel;
                    }
                    Assert.Equal(0, matlab.IsTaskFinished());
                    // 17 is the old log's count, so the canceled load leaves the earlier records
                    // in place instead of the first file's records.
                    Assert.Equal(17, matlab.GetNumberOfRecords());
                }
                return Task.CompletedTask;
            });
        }
    }
}
