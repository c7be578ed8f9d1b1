using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// A set of new-format .DF1 files. EVENTnnn files hold the events outside recordings, and
    /// data files such as NEUR0000 hold the events of one recording, named by a prefix and a
    /// running number.
    /// </summary>
    class NewFileCollection : FileCollection
    {
        private const string eventFilePrefix = "EVENT";
        private static readonly Regex fileNamePattern = new Regex(@"^([A-Za-z]+)(\d+)$");

        /// <summary>
        /// The input files in name order.
        /// </summary>
        internal List<string> FilesToRead { get; private set; } = new List<string>();

        /// <summary>
        /// A single file is taken whatever its name. In a set of more than one file every name
        /// must be a prefix and a number, numbered without gaps within its prefix, and hold at most
        /// one data prefix; in the window the user picks one when there are several.
        /// </summary>
        internal override int SetUpFileCollection(string[] args, ProgramRunType runType)
        {
            FilesToRead = new List<string>();
            EventLogFiles = new string[0];
            ErrorStatus status = SortArguments(args, FileType.NewFileFormat, out string[] inputFiles);
            if (status != ErrorStatus.Ok)
            {
                return (int)status;
            }
            if (inputFiles.Length == 0)
            {
                return (int)ErrorStatus.InvalidFileCollection;
            }

            List<string> files = inputFiles.OrderBy(x => Path.GetFileName(x), StringComparer.OrdinalIgnoreCase).ToList();
            if (files.Count > 1)
            {
                var names = files.Select(x => fileNamePattern.Match(Path.GetFileNameWithoutExtension(x))).ToList();
                if (names.Any(x => !x.Success))
                {
                    return (int)ErrorStatus.InvalidFileCollection;
                }

                var prefixes = names.GroupBy(x => x.Groups[1].Value.ToUpperInvariant()).ToList();
                foreach (var prefix in prefixes)
                {
                    List<long> numbers = prefix.Select(x => long.Parse(x.Groups[2].Value)).OrderBy(x => x).ToList();
                    for (int i = 1; i < numbers.Count; i++)
                    {
                        if (numbers[i] != numbers[i - 1] + 1)
                        {
                            return (int)ErrorStatus.InvalidFileCollection;
                        }
                    }
                }

                List<string> dataPrefixes = prefixes.Select(x => x.Key).Where(x => x != eventFilePrefix).ToList();
                if (dataPrefixes.Count > 1)
                {
                    if (runType != ProgramRunType.WindowsForm)
                    {
                        return (int)ErrorStatus.InvalidFileCollection;
                    }
                    string chosen = ChoosePrefix(dataPrefixes);
                    if (chosen == null)
                    {
                        return (int)ErrorStatus.Canceled;
                    }
                    files = files.Where(x => IsPrefix(x, eventFilePrefix) || IsPrefix(x, chosen)).ToList();
                }

                EventLogFiles = files.Where(x => IsPrefix(x, eventFilePrefix)).ToArray();
            }

            FilesToRead = files;
            return (int)ErrorStatus.Ok;
        }

        private static bool IsPrefix(string file, string prefix)
        {
            return fileNamePattern.Match(Path.GetFileNameWithoutExtension(file)).Groups[1].Value.Equals(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Shows ChooseRecordingSet modally and returns the prefix picked, or null when the user
        /// closes it without a choice.
        /// </summary>
        private static string ChoosePrefix(List<string> prefixes)
        {
            string chosen = null;
            using (var chooseForm = new ChooseRecordingSet(prefixes))
            {
                chooseForm.ChooseRecording += (sender, e) =>
                {
                    chosen = e.SelectedPrefix;
                    chooseForm.Close();
                };
                chooseForm.ShowDialog();
            }
            return chosen;
        }
    }
}
