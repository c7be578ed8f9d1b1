using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Runs the FileCompressor merge while a ProgressForm shows it. The form gets its own STA
    /// thread and message loop, so the merge can be started from a console program or from any
    /// thread without a message loop, and the caller's thread is never blocked.
    /// </summary>
    internal class EventsCompressor
    {
        /// <summary>
        /// Merges fileNames into Path.Combine(directoryName, fileName). The task completes after the
        /// form has closed, with an ErrorStatus as int, which is Canceled when the user pressed
        /// Cancel or closed the window, or when token was cancelled. If the form cannot be created
        /// or the merge throws, the task is faulted with that exception.
        /// </summary>
        internal Task<int> CombineFiles(string[] fileNames, string fileName, string directoryName, string eventType, CancellationToken token = default)
        {
            // Continuations run on the thread pool, not on the form's thread, which is ending.
            var completion = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

            var formThread = new Thread(() => RunProgressForm(fileNames, fileName, directoryName, eventType, token, completion));
            formThread.SetApartmentState(ApartmentState.STA);
            formThread.IsBackground = true;
            formThread.Name = "EventsCompressor progress";
            formThread.Start();

            return completion.Task;
        }

        /// <summary>
        /// Body of the form's thread. The merge starts once the form is shown. While it runs, the
        /// window cannot be closed: Cancel or the close box only cancel it, and the form closes
        /// itself when the merge has returned. Only then is the task completed.
        /// </summary>
        private static void RunProgressForm(string[] fileNames, string fileName, string directoryName, string eventType, CancellationToken token, TaskCompletionSource<int> completion)
        {
            try
            {
                var compressor = new FileCompressor(fileNames, Path.Combine(directoryName ?? "", fileName));

                using (var source = CancellationTokenSource.CreateLinkedTokenSource(token))
                using (var form = new ProgressForm(fileNames.Length))
                {
                    Task<int> merge = null;

                    if (fileNames.Length > 0)
                    {
                        ShowFileInHand(form, eventType, fileNames, 0);
                    }
                    form.OnCancel += (sender, e) => RequestCancel(form, source);
                    form.FormClosing += (sender, e) =>
                    {
                        if (merge is null || !merge.IsCompleted)
                        {
                            e.Cancel = true;
                            RequestCancel(form, source);
                        }
                    };
                    form.Shown += (sender, e) =>
                    {
                        DateTime startTime = DateTime.Now;
                        var progress = new FormProgress(form, value => ShowProgress(form, eventType, fileNames, value, startTime));
                        merge = Task.Run(() => compressor.ProcessFiles(progress, source.Token));
                        // Queued behind every progress update, and the handle is still there
                        // because closing is refused until the merge has completed.
                        merge.ContinueWith(t => form.BeginInvoke((Action)form.Close));
                    };

                    Application.Run(form);

                    if (merge is null)
                    {
                        completion.TrySetResult((int)ErrorStatus.Canceled);
                    }
                    else if (merge.IsFaulted)
                    {
                        completion.TrySetException(merge.Exception.InnerExceptions);
                    }
                    else
                    {
                        completion.TrySetResult(merge.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                completion.TrySetException(ex);
            }
        }

        private static void RequestCancel(ProgressForm form, CancellationTokenSource source)
        {
            source.Cancel();
            form.btn_Cancel.Enabled = false;
            form.lbl_fileStatus.Text = "Canceling...";
        }

        /// <summary>
        /// Runs on the form's thread for each report of FileCompressor: -1 for a cancellation,
        /// otherwise the zero-based index of the file just merged. The time remaining assumes the
        /// files still to come take as long on average as those done so far.
        /// </summary>
        private static void ShowProgress(ProgressForm form, string eventType, string[] fileNames, int value, DateTime startTime)
        {
            if (value < 0)
            {
                form.lbl_fileStatus.Text = "Canceled";
                form.lbl_TimeEstimate.Text = "Estimated time remaining: none";
                return;
            }

            int filesDone = value + 1;
            form.progressBar1.Value = Math.Min(filesDone, form.progressBar1.Maximum);

            TimeSpan elapsed = DateTime.Now - startTime;
            TimeSpan remaining = TimeSpan.FromTicks(elapsed.Ticks / filesDone * (fileNames.Length - filesDone));
            form.lbl_TimeEstimate.Text = "Estimated time remaining: " + (int)remaining.TotalHours + remaining.ToString(@"\:mm\:ss");

            if (filesDone < fileNames.Length)
            {
                ShowFileInHand(form, eventType, fileNames, filesDone);
            }
            else
            {
                form.lbl_fileStatus.Text = "Writing the merged " + eventType + " file";
            }
        }

        private static void ShowFileInHand(ProgressForm form, string eventType, string[] fileNames, int index)
        {
            form.lbl_fileStatus.Text = String.Format("Processing {0} file {1} of {2}: {3}", eventType, index + 1, fileNames.Length, Path.GetFileName(fileNames[index]));
        }

        /// <summary>
        /// Hands each report to the form's thread with BeginInvoke, in the order reported, without
        /// waiting for it to be shown.
        /// </summary>
        private sealed class FormProgress : IProgress<int>
        {
            private readonly Control control;
            private readonly Action<int> handler;

            internal FormProgress(Control control, Action<int> handler)
            {
                this.control = control;
                this.handler = handler;
            }

            public void Report(int value)
            {
                control.BeginInvoke(handler, value);
            }
        }
    }
}
