/*
 * Exercises the library from a console, on sample recordings in the folder given as the first
 * argument. It loads an old-format log and then a three-file new-format set through the static
 * DllInterfaceFunctions calls, and prints what comes back through PrintLoadedFile, which is only
 * called after a LoadFiles. It then merges the two NEUR files, waits for IsCompleted and loads the
 * result. Next it loads the set again through an EFRMatlabFunctions instance, pumping messages
 * until its task finishes. Last, it makes deliberately wrong calls and prints each returned code
 * with its message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Event_File_Reader_9_2;

namespace LibraryCaller
{
    /// <summary>
    /// An example of a program that uses the built assembly as a library: it reads the sample
    /// recordings in the folder given as the first argument through DllInterfaceFunctions and
    /// EFRMatlabFunctions, and prints what comes back.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // With no argument the current directory is used, so either run from the sample folder
            // or pass its path.
            string folder = args.Length > 0 ? args[0] : ".";
            string log = Path.Combine(folder, "LOG.NLE");
            // set[0] is the EVENT file that ParseBytes reads below; set[1] and set[2] are the two
            // NEUR files that the merge step combines.
            string[] set = { Path.Combine(folder, "EVENT000.DF1"), Path.Combine(folder, "NEUR0000.DF1"), Path.Combine(folder, "NEUR0001.DF1") };

            Console.WriteLine("== DllInterfaceFunctions, old format");
            Console.WriteLine("LoadFiles: " + DllInterfaceFunctions.LoadFiles(new[] { log }));
            PrintLoadedFile(3);

            Console.WriteLine("== DllInterfaceFunctions, new format");
            Console.WriteLine("LoadFiles: " + DllInterfaceFunctions.LoadFiles(set));
            PrintLoadedFile(3);
            Console.WriteLine("ModifyDecimalDelimiter(0): " + DllInterfaceFunctions.ModifyDecimalDelimiter(0));
            Console.WriteLine("GetErrorAsString(2): " + DllInterfaceFunctions.GetErrorAsString(2));
            // ParseBytes is given the file's raw bytes, read here, together with the path they
            // came from.
            Console.WriteLine("ParseBytes(EVENT000.DF1): " + DllInterfaceFunctions.ParseBytes(File.ReadAllBytes(set[0]), set[0]));
            // count is filled through ref and reused by every later GetNumberOfRecords call in
            // Main.
            int count = 0;
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            Console.WriteLine("Records: " + count);

            Console.WriteLine("== DllInterfaceFunctions, merge");
            // Directory.CreateDirectory returns the existing directory when it is already there,
            // so a second run writes into the same merged folder.
            string merged = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "merged")).FullName, "NEURMERGED.DF1");
            Console.WriteLine("CompressFiles: " + DllInterfaceFunctions.CompressFiles(new[] { set[1], set[2] }, merged));
            // The merged file is loaded only after IsCompleted turns true, which is polled every
            // 50 ms.
            while (!DllInterfaceFunctions.IsCompleted)
            {
                Thread.Sleep(50);
            }
            Console.WriteLine("LoadFiles(merged): " + DllInterfaceFunctions.LoadFiles(new[] { merged }));
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            Console.WriteLine("Records: " + count);

            Console.WriteLine("== EFRMatlabFunctions, new format");
            var matlab = new EFRMatlabFunctions();
            matlab.Initialize();
            // The handler is attached before LoadFiles, so it receives the reports of this load.
            matlab.WriteFileLoaded += (sender, e) => Console.WriteLine("WriteFileLoaded: file " + e.number);
            Console.WriteLine("LoadFiles: " + matlab.LoadFiles(set));
            // The progress reports reach this thread through its message queue, so keep it pumped.
            while (matlab.IsTaskFinished() != 1)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // One more pump after the loop handles any reports still queued when the task
            // finished, before the results are printed.
            Application.DoEvents();
            Console.WriteLine("Records: " + matlab.GetNumberOfRecords());
            Console.WriteLine("Record 0: " + string.Join(" | ", matlab.GetIndexedRecord(0)));
            Console.WriteLine("Header: " + matlab.GetHeader());
            Console.WriteLine("File values: " + string.Join(" ", matlab.GetFileEventValues().Take(20)));

            Console.WriteLine("== Wrong calls");
            // count is refreshed from what is loaded now, so the zero-based index passed next is
            // one past the last record.
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            PrintError("GetIndexedRecord past the end", DllInterfaceFunctions.GetIndexedRecord(count, new string[6]));
            // Every other record buffer in this program has six slots; this one has five.
            PrintError("GetIndexedRecord with 5 slots", DllInterfaceFunctions.GetIndexedRecord(0, new string[5]));
            PrintError("ModifyDecimalDelimiter(7)", DllInterfaceFunctions.ModifyDecimalDelimiter(7));
            PrintError("LoadFiles(x.txt)", DllInterfaceFunctions.LoadFiles(new[] { Path.Combine(folder, "x.txt") }));
            // Any exception from the instance method is caught and its message printed, whereas
            // the static calls above hand back codes that go to PrintError.
            try
            {
                matlab.ModifyDecimalDelimiter(7);
            }
            catch (Exception e)
            {
                Console.WriteLine("EFRMatlabFunctions.ModifyDecimalDelimiter(7): " + e.Message);
            }
            Console.WriteLine("EFRMatlabFunctions.LoadFiles(x.txt): " + matlab.LoadFiles(new[] { Path.Combine(folder, "x.txt") }));
        }

        /// <summary>
        /// Prints the record count, the header, the first records, one timestamp and the file
        /// values of what is loaded.
        /// </summary>
        private static void PrintLoadedFile(int recordsToPrint)
        {
            int count = 0;
            DllInterfaceFunctions.GetNumberOfRecords(ref count);
            Console.WriteLine("Records: " + count);
            string header = null;
            DllInterfaceFunctions.GetHeader(ref header);
            Console.WriteLine("Header: " + header);
            for (int i = 0; i < recordsToPrint; i++)
            {
                // A fresh six-slot array for each record, for GetIndexedRecord to fill in.
                string[] record = new string[6];
                DllInterfaceFunctions.GetIndexedRecord(i, record);
                Console.WriteLine("Record " + i + ": " + string.Join(" | ", record));
            }
            double ms = 0;
            // Asks for the timestamp of record 1, in milliseconds, through ref.
            DllInterfaceFunctions.GetTimestampOfEvent(1, ref ms);
            Console.WriteLine("Timestamp of record 1: " + ms + " ms");
            // A 100-element buffer is passed by ref, so the call can fill it or hand back another
            // array; only the first 20 values are printed.
            float[] values = new float[100];
            DllInterfaceFunctions.GetFileEventValues(ref values);
            Console.WriteLine("File values: " + string.Join(" ", values.Take(20)));
        }

        private static void PrintError(string call, int errorCode)
        {
            // Prints the call's label, the raw code, and the text that GetErrorAsString gives for
            // that code.
            Console.WriteLine(call + ": " + errorCode + " " + DllInterfaceFunctions.GetErrorAsString(errorCode));
        }
    }
}
