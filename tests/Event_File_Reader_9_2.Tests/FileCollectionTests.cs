/*
 * Exercises the two file-collection classes, which turn a list of argument strings into ordered
 * input files, event logs, an output path and a delimiter. Each test fills a fresh folder with
 * empty files, since only names and existence matter here. It passes names through InFolder, so
 * input files get full paths while the output name and delimiter word stay bare. Results come back
 * as integer ErrorStatus codes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Event_File_Reader_9_2.Tests
{
    public class FileCollectionTests
    {
        private static string[] InFolder(string folder, params string[] names)
        {
            // A name ending in .csv or with no dot, such as "out.csv" or "tab", passes unchanged,
            // while "LOG.NLE" is joined to the folder.
            return names.Select(x => x.EndsWith(".csv") || !x.Contains(".") ? x : Path.Combine(folder, x)).ToArray();
        }

        private static string EmptyFiles(params string[] names)
        {
            string folder = TestFiles.NewFolder();
            foreach (string name in names)
            {
                File.WriteAllBytes(Path.Combine(folder, name), new byte[0]);
            }
            return folder;
        }

        /// <summary>
        /// Cases in order: a file that was never created; an event file beside an old-format log;
        /// numbers 0000 and 0002 with 0001 absent; a freely named data file beside the event file;
        /// two different prefixes; an unknown delimiter word.
        /// </summary>
        [Theory]
        [InlineData((int)ErrorStatus.InputFileNotFound, "EVENT000.DF1", "NEUR0005.DF1")]
        [InlineData((int)ErrorStatus.InvalidFileCollection, "EVENT000.DF1", "LOG.NLE")]
        [InlineData((int)ErrorStatus.InvalidFileCollection, "EVENT000.DF1", "NEUR0000.DF1", "NEUR0002.DF1")]
        [InlineData((int)ErrorStatus.InvalidFileCollection, "EVENT000.DF1", "recording.DF1")]
        [InlineData((int)ErrorStatus.InvalidFileCollection, "EVENT000.DF1", "NEUR0000.DF1", "AUDI0000.DF1")]
        [InlineData((int)ErrorStatus.InvalidDelimiter, "EVENT000.DF1", "out.csv", "semicolon")]
        public void NewSetUpRejectsInvalidSets(int expected, params string[] names)
        {
            string folder = EmptyFiles("EVENT000.DF1", "NEUR0000.DF1", "NEUR0002.DF1", "recording.DF1", "AUDI0000.DF1", "LOG.NLE");

            int status = new NewFileCollection().SetUpFileCollection(InFolder(folder, names), ProgramRunType.CommandLine);

            Assert.Equal(expected, status);
        }

        [Fact]
        public void NewSetUpSortsFilesAndReadsOutputAndDelimiter()
        {
            string folder = EmptyFiles("EVENT000.DF1", "NEUR0000.DF1", "NEUR0001.DF1");
            var collection = new NewFileCollection();

            // Inputs arrive out of order. The collection returns the EVENT file first, then the
            // NEUR files by number, and keeps only the EVENT file as an event log.
            int status = collection.SetUpFileCollection(InFolder(folder, "NEUR0001.DF1", "EVENT000.DF1", "NEUR0000.DF1", "out.csv", "tab"), ProgramRunType.Dll);

            Assert.Equal(ErrorStatus.Ok, (ErrorStatus)status);
            Assert.Equal(new[] { "EVENT000.DF1", "NEUR0000.DF1", "NEUR0001.DF1" }, collection.FilesToRead.Select(Path.GetFileName));
            Assert.Equal(new[] { Path.Combine(folder, "EVENT000.DF1") }, collection.EventLogFiles);
            Assert.Equal("out.csv", collection.WriteToFile);
            Assert.Equal(Delimiter.Tab, collection.Delimiter);
        }

        [Fact]
        public void SingleFileIsTakenWhateverItsName()
        {
            string folder = EmptyFiles("recording.DF1", "log.nle");
            var newCollection = new NewFileCollection();
            var oldCollection = new OldFileCollection();

            Assert.Equal(0, newCollection.SetUpFileCollection(InFolder(folder, "recording.DF1"), ProgramRunType.CommandLine));
            Assert.Empty(newCollection.EventLogFiles);
            Assert.Null(newCollection.WriteToFile);
            // The old collection takes a lone log plus an output name. With no delimiter word it
            // falls back to Comma, and the same log given twice is rejected.
            Assert.Equal(0, oldCollection.SetUpFileCollection(InFolder(folder, "log.nle", "out.csv"), ProgramRunType.CommandLine));
            Assert.Equal(new[] { Path.Combine(folder, "log.nle") }, oldCollection.EventLogFiles);
            Assert.Equal(Delimiter.Comma, oldCollection.Delimiter);
            Assert.Equal(ErrorStatus.InvalidFileCollection,
                (ErrorStatus)oldCollection.SetUpFileCollection(InFolder(folder, "log.nle", "log.nle"), ProgramRunType.CommandLine));
        }
    }
}
