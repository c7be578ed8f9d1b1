using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SampleRecordings;
using Xunit;

// EventRecordSet is one instance per process, so tests that load files must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Event_File_Reader_9_2.Tests
{
    /// <summary>
    /// Temporary folders with the stand-in's sample recordings, and a way to run the program as
    /// a user does.
    /// </summary>
    static class TestFiles
    {
        internal static string NewFolder(string name = "samples")
        {
            string folder = Path.Combine(Path.GetTempPath(), "efr-tests-" + Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static string WriteSamples(string name = "samples")
        {
            string folder = NewFolder(name);
            SampleRecordingWriter.WriteAll(folder);
            return folder;
        }

        internal static string[] NewSet(string folder)
        {
            return new[] { Path.Combine(folder, "EVENT000.DF1"), Path.Combine(folder, "NEUR0000.DF1"), Path.Combine(folder, "NEUR0001.DF1") };
        }

        /// <summary>
        /// Runs the built program with mono, answers its prompts with input, and returns the exit
        /// code and what it printed.
        /// </summary>
        internal static int RunProgram(string input, out string output, params string[] args)
        {
            string exe = typeof(EventRecordSet).Assembly.Location;
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// One thread with a message loop for every test that needs one: Mono's WinForms sends all
        /// posts of WindowsFormsSynchronizationContext to the thread that first created one.
        /// </summary>
        private static readonly Lazy<SynchronizationContext> uiContext = new Lazy<SynchronizationContext>(() =>
        {
            SynchronizationContext context = null;
            Exception failure = null;
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    // A thread that fails to start its loop says why, instead of leaving the
                    // tests waiting.
                    try
                    {
                        context = new WindowsFormsSynchronizationContext();
                        SynchronizationContext.SetSynchronizationContext(context);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    ready.Set();
                    if (failure == null)
                    {
                        Application.Run();
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.Wait();
            }
            if (failure != null)
            {
                throw new InvalidOperationException("The message-loop thread did not start.", failure);
            }
            return context;
        });

        /// <summary>
        /// Runs body on the message-loop thread, so its awaits come back there, and waits for it,
        /// rethrowing what it threw.
        /// </summary>
        internal static void RunOnUiThread(Func<Task> body)
        {
            var done = new TaskCompletionSource<bool>();
            uiContext.Value.Post(async state =>
            {
                try
                {
                    await body();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits for condition, pumping messages only on the message-loop thread: Mono's X11
        /// driver can crash when a second thread pumps at the same time.
        /// </summary>
        internal static void PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < end)
            {
                if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
                {
                    Application.DoEvents();
                }
                Thread.Sleep(5);
            }
            Assert.True(condition(), "timed out");
        }
    }
}
