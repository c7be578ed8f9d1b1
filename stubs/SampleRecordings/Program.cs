using System;
using System.IO;

namespace SampleRecordings
{
    /// <summary>
    /// Command line front of the stand-in recording device.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Writes the sample recordings into args[0], or into the current folder when no argument
        /// is given, and prints the full path of every file written.
        /// </summary>
        public static int Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
            SampleRecordingWriter.WriteAll(folder);
            foreach (string fileName in SampleRecordingWriter.FileNames)
            {
                Console.WriteLine(Path.Combine(folder, fileName));
            }
            return 0;
        }
    }
}
