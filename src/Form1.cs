/*
 * Windows Forms front end for the event reader. The constructor builds the record-type and pin
 * controls, reads or creates the settings file and copies it into those controls, and the Shown
 * event starts loading any files passed in. LoadFilesAsync chooses a FileCollection by the first
 * file's extension and parses on a worker thread, with new-format sets shown in a cancellable
 * ProgressForm. On success it swaps in the new records, header and title. Every control change
 * updates the shared EventDisplaySettings, rebuilds the grid from the kept records and rewrites
 * the settings file, while isLoading and isUpdatingControls stop reentry and feedback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// The main window. It loads an old-format .NLE log or a new-format .DF1 set, shows the header
    /// and the events that the display settings let through, lets the user change those settings
    /// (saved to the settings file at once) and writes the shown events to a CSV file. Parsing,
    /// filtering rules and writing stay in EventRecordSet, EventDisplaySettings and CSVWriter.
    /// </summary>
    public class Form1 : Form
    {
        private const string windowTitle = "Event File Reader";
        /// <summary>
        /// Each format lists both upper- and lower-case patterns; the last entry lets any file
        /// through, and LoadFilesAsync then reports an unsupported extension itself.
        /// </summary>
        private const string openFileFilter = "Event log files (*.NLE, *.DF1)|*.NLE;*.nle;*.DF1;*.df1|Old format logs (*.NLE)|*.NLE;*.nle|New format files (*.DF1)|*.DF1;*.df1|All files (*.*)|*.*";
        private const string saveFileFilter = "CSV files (*.csv)|*.csv";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal Button btn_Load;
        internal Button btn_Save;
        internal ComboBox cBox_Delimiter;
        internal Label lbl_Status;
        internal TextBox txt_Header;
        internal DataGridView dgv_Events;
        internal CheckBox chk_Information;
        private Panel pnl_Top;
        private Label lbl_Delimiter;
        private GroupBox grp_Display;
        private FlowLayoutPanel flp_RecordTypes;
        private Panel pnl_Pins;
        private Label lbl_Pins;
        private DataGridViewTextBoxColumn col_EventNumber;
        private DataGridViewTextBoxColumn col_TimeStamp;
        private DataGridViewTextBoxColumn col_TimeMsFromMidnight;
        private DataGridViewTextBoxColumn col_TimeSource;
        private DataGridViewTextBoxColumn col_EventType;
        private DataGridViewTextBoxColumn col_Details;

        /// <summary>
        /// One checkbox per record type held in the settings file, keyed by that type.
        /// </summary>
        internal Dictionary<LogRecordFormats, CheckBox> chk_RecordTypes = new Dictionary<LogRecordFormats, CheckBox>();
        /// <summary>
        /// Rise/fall filter of each digital input pin, index 0 for pin 1. Items are RiseFallStatus values.
        /// </summary>
        internal ComboBox[] cBox_PinStatus = new ComboBox[EventDisplaySettings.maxNumberOfPins];
        /// <summary>
        /// Event name of each digital input pin, index 0 for pin 1.
        /// </summary>
        internal TextBox[] txt_PinName = new TextBox[EventDisplaySettings.maxNumberOfPins];

        /// <summary>
        /// Shows a message to the user (text, caption). A message box by default; a test can put
        /// something else here so that no modal dialog stops it.
        /// </summary>
        internal Action<string, string> showMessage;

        /// <summary>
        /// The load started when the window is first shown, or a completed task when there is none.
        /// </summary>
        internal Task StartupLoad { get; private set; } = Task.CompletedTask;

        /// <summary>
        /// Full path under Application.StartupPath; it is read at start-up and rewritten after
        /// every settings change.
        /// </summary>
        private readonly string settingsPath;
        /// <summary>
        /// Held until Form1_Shown; null or empty means nothing is loaded at start.
        /// </summary>
        private readonly string[] startupFiles;
        /// <summary>
        /// The one settings object that the controls write into and that the grid and the CSV
        /// output read from.
        /// </summary>
        private readonly EventDisplaySettings eventDisplaySettings = new EventDisplaySettings();

        /// <summary>
        /// The records on show (index 0 holds only the header). Kept here rather than read back from
        /// the shared EventRecordSet, so a failed or canceled later load leaves them intact.
        /// </summary>
        private List<EventRecord> loadedRecords;
        /// <summary>
        /// The first file actually read in the last successful load; it sets the starting folder
        /// and the default CSV name in the file dialogs.
        /// </summary>
        private string loadedFileName;
        /// <summary>
        /// True while LoadFilesAsync runs: a second load is refused, both buttons are disabled and
        /// SettingsChanged leaves the loading text in the status line.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Set only while ApplySettingsToControls runs, so the change handlers do not write the
        /// same values back and rewrite the settings file.
        /// </summary>
        private bool isUpdatingControls;

        /// <summary>
        /// settingsFileName is looked up in the program's folder. files are loaded once the window
        /// is shown; null or empty opens the window with nothing loaded.
        /// </summary>
        public Form1(string settingsFileName, string[] files)
        {
            // The order of these steps matters: InitializeComponent creates the panels that
            // CreateDisplayControls fills, and settings can only be applied once the checkboxes
            // and pin rows exist.
            InitializeComponent();
            // The main window is passed as owner, so the message box is modal to it.
            showMessage = (text, caption) => MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            settingsPath = Path.Combine(Application.StartupPath, settingsFileName);
            startupFiles = files;

            CreateDisplayControls();
            LoadSettings();
            ApplySettingsToControls();
            // Save stays disabled because nothing is loaded yet.
            UpdateButtons();
        }

        /// <summary>
        /// Loads files as the Load button does: the collection type is picked by the first file's
        /// extension. On any failure a message is shown and what was on show before stays.
        /// </summary>
        internal async Task LoadFilesAsync(string[] files)
        {
            // An empty selection, or a call made while a load is still running, returns at once
            // without any message.
            if (files == null || files.Length == 0 || isLoading)
            {
                return;
            }

            isLoading = true;
            UpdateButtons();
            // Example: three files starting with EVENT000.DF1 show "Loading EVENT000.DF1 and 2
            // more...".
            lbl_Status.Text = "Loading " + Path.GetFileName(files[0]) + (files.Length > 1 ? " and " + (files.Length - 1) + " more" : "") + "...";
            try
            {
                FileCollection fileCollection;
                // Only the first file's extension picks the collection; that collection's
                // SetUpFileCollection then checks the whole argument list.
                switch (FileCollection.GetFileTypeByExtension(Path.GetExtension(files[0])))
                {
                    case FileType.OldFileEventLogFile:
                        fileCollection = new OldFileCollection();
                        break;
                    case FileType.NewFileFormat:
                        fileCollection = new NewFileCollection();
                        break;
                    default:
                        // A return inside the try still runs the finally block, which clears
                        // isLoading and re-enables the buttons.
                        ReportFailure(ErrorStatus.InvalidFileCollection);
                        return;
                }

                // NewFileCollection asks the user for the recording set here when the selection
                // holds more than one data prefix.
                var setUpStatus = (ErrorStatus)fileCollection.SetUpFileCollection(files, ProgramRunType.WindowsForm);
                if (setUpStatus != ErrorStatus.Ok)
                {
                    ReportFailure(setUpStatus);
                    return;
                }

                var errorCodeClass = new ErrorCodeClass();
                // Records are taken from this shared instance by reference into loadedRecords, and
                // only after every check below has passed.
                EventRecordSet eventRecordSet = EventRecordSet.GetInstance;
                // The files actually read: the user may have set some aside when choosing a
                // recording set.
                string[] filesRead = fileCollection.EventLogFiles;
                if (fileCollection is NewFileCollection newFileCollection)
                {
                    filesRead = newFileCollection.FilesToRead.ToArray();
                    errorCodeClass = await ExtractNewFormatAsync(eventRecordSet, newFileCollection, errorCodeClass);
                }
                else
                {
                    List<string> eventLogFiles = fileCollection.EventLogFiles.ToList();
                    // The worker thread gets its own list built from EventLogFiles.
                    errorCodeClass = await Task.Run(() => eventRecordSet.ExtractEvents(eventLogFiles, errorCodeClass));
                }

                // On any error, loadedRecords, the header box, the grid and the title keep the
                // last good load.
                if (errorCodeClass.ErrorStatus != ErrorStatus.Ok)
                {
                    ReportFailure(errorCodeClass.ErrorStatus);
                    return;
                }

                List<EventRecord> records = eventRecordSet.EventRecords;
                if (records == null || records.Count == 0)
                {
                    ReportFailure(ErrorStatus.InvalidFileCollection);
                    return;
                }

                // Warnings are relabelled once per load, from the full event list, as Program does
                // before it writes.
                eventDisplaySettings.SetWarningsInfo(records);
                loadedRecords = records;
                loadedFileName = filesRead[0];
                txt_Header.Text = records[0].Header;
                Text = windowTitle + " - " + Path.GetFileName(filesRead[0]) + (filesRead.Length > 1 ? " (+" + (filesRead.Length - 1) + " files)" : "");
                RefreshEventGrid();
                // One is subtracted because index 0 is the header-only record.
                lbl_Status.Text = string.Format("Loaded {0} event records from {1} file(s). {2}", records.Count - 1, filesRead.Length, ShownRecordsText());
            }
            catch (Exception ex)
            {
                // Any exception from set-up, parsing or display ends up here as a message instead
                // of escaping the async method.
                lbl_Status.Text = "Loading failed.";
                showMessage("Error: the files could not be read. " + ex.Message, "Load failed");
            }
            finally
            {
                isLoading = false;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Writes the events the current settings let through, with the chosen delimiter, and says
        /// in the status line (and, on failure, in a message) whether it worked.
        /// </summary>
        internal void SaveToCsv(string path)
        {
            if (loadedRecords == null)
            {
                ReportFailure(ErrorStatus.ReferenceToUnloadedFile);
                return;
            }

            var errorCodeClass = new ErrorCodeClass();
            // The result is read back from errorCodeClass after the call, and the same settings
            // object that filters the grid filters the file.
            CSVWriter.WriteToCSVFile(path, loadedRecords, eventDisplaySettings, ProgramRunType.WindowsForm, errorCodeClass, SelectedDelimiter);

            if (errorCodeClass.ErrorStatus == ErrorStatus.Ok)
            {
                lbl_Status.Text = "Saved to " + path;
            }
            else
            {
                lbl_Status.Text = "Not saved: " + ErrorCodeClass.GetErrorMessage(errorCodeClass.ErrorStatus);
                showMessage(ErrorCodeClass.GetErrorMessage(errorCodeClass.ErrorStatus) + Environment.NewLine + path, "Save to CSV");
            }
        }

        private Delimiter SelectedDelimiter
        {
            get
            {
                // Falls back to Comma when nothing is selected or the item is not a Delimiter.
                return cBox_Delimiter.SelectedItem is Delimiter delimiter ? delimiter : Delimiter.Comma;
            }
        }

        /// <summary>
        /// Parses the new-format set on a worker thread while a ProgressForm shows, then sorts the
        /// events by time. The progress form's Cancel button, or closing it, cancels the parse.
        /// </summary>
        private async Task<ErrorCodeClass> ExtractNewFormatAsync(EventRecordSet eventRecordSet, NewFileCollection fileCollection, ErrorCodeClass errorCodeClass)
        {
            // One snapshot of the list drives both the parse and the progress labels, so both
            // count the same files.
            List<string> filesToRead = fileCollection.FilesToRead.ToList();
            // Set in the finally block before Close, so closing the form at the end is not taken
            // as a user cancel.
            bool isFinished = false;
            using (var cancellationTokenSource = new CancellationTokenSource())
            using (var progressForm = new ProgressForm(filesToRead.Count))
            {
                progressForm.OnCancel += (sender, e) =>
                {
                    cancellationTokenSource.Cancel();
                    progressForm.lbl_fileStatus.Text = "Canceling...";
                };
                // Closing the form with the close box before the parse ends cancels it; the close
                // itself is not refused.
                progressForm.FormClosing += (sender, e) =>
                {
                    if (!isFinished)
                    {
                        cancellationTokenSource.Cancel();
                    }
                };
                // The first label is set before any progress report arrives.
                progressForm.lbl_fileStatus.Text = string.Format("Processing file 1 of {0}: {1}", filesToRead.Count, Path.GetFileName(filesToRead[0]));
                progressForm.lbl_TimeEstimate.Text = "Estimated time remaining:";
                // Shown modeless, so while the method awaits the worker the UI thread keeps
                // handling the Cancel button and the progress reports.
                ShowProgressForm(progressForm);

                var stopwatch = Stopwatch.StartNew();
                // Created on the UI thread, so the reports arrive on it.
                var progress = new Progress<int>(index => AdvanceProgress(progressForm, filesToRead, index, stopwatch.Elapsed));
                // The token is read on the UI thread before the worker starts and is captured by
                // the lambda.
                CancellationToken token = cancellationTokenSource.Token;
                try
                {
                    // Parsing and sorting both run on the worker; the sort runs only after a
                    // successful parse.
                    return await Task.Run(() =>
                    {
                        ErrorCodeClass result = eventRecordSet.ExtractEvents(filesToRead, errorCodeClass, token, progress);
                        if (result.ErrorStatus == ErrorStatus.Ok)
                        {
                            eventRecordSet.SortEventsByTime(fileCollection);
                        }
                        return result;
                    });
                }
                finally
                {
                    isFinished = true;
                    // A modeless form the user has already closed is disposed, so Close is skipped
                    // for it.
                    if (!progressForm.IsDisposed)
                    {
                        progressForm.Close();
                    }
                }
            }
        }

        private void ShowProgressForm(ProgressForm progressForm)
        {
            // Placed by hand over the main window; when that window is not yet visible, the form
            // is centred on the screen instead, with no owner.
            progressForm.StartPosition = FormStartPosition.Manual;
            if (Visible)
            {
                // Example: over a 1060-wide main window, a form 400 wide starts at Left + 330;
                // Math.Max(0, …) keeps a wider form from starting left of the main window.
                progressForm.Location = new Point(
                    Left + Math.Max(0, (Width - progressForm.Width) / 2),
                    Top + Math.Max(0, (Height - progressForm.Height) / 2));
                progressForm.Show(this);
            }
            else
            {
                progressForm.StartPosition = FormStartPosition.CenterScreen;
                progressForm.Show();
            }
        }

        /// <summary>
        /// index is the zero-based index of the file just parsed.
        /// </summary>
        private static void AdvanceProgress(ProgressForm progressForm, List<string> files, int index, TimeSpan elapsed)
        {
            // Reports can still be queued after the form was closed and disposed; they are
            // dropped.
            if (progressForm.IsDisposed)
            {
                return;
            }

            // Clamped into 0..Maximum, so an index beyond the bar's range cannot make setting
            // Value throw.
            int done = Math.Max(0, Math.Min(index + 1, progressForm.progressBar1.Maximum));
            progressForm.progressBar1.Value = done;
            if (done < files.Count)
            {
                progressForm.lbl_fileStatus.Text = string.Format("Processing file {0} of {1}: {2}", done + 1, files.Count, Path.GetFileName(files[done]));
                // Average time per finished file times files left. Example: 2 of 5 done after 10 s
                // gives 10 / 2 * 3 = 15 s; 14.2 would show as 15 after Math.Ceiling.
                double secondsLeft = elapsed.TotalSeconds / done * (files.Count - done);
                progressForm.lbl_TimeEstimate.Text = string.Format("Estimated time remaining: {0:0} s", Math.Ceiling(secondsLeft));
            }
            else
            {
                // Every file is parsed by now, but the worker still sorts the events, so the label
                // says that.
                progressForm.lbl_fileStatus.Text = string.Format("Processed {0} of {0} files. Sorting events...", files.Count);
                progressForm.lbl_TimeEstimate.Text = "Estimated time remaining: 0 s";
            }
        }

        /// <summary>
        /// Reads the settings file. When it is missing or cannot be read, the defaults are written
        /// to it and read back.
        /// </summary>
        private void LoadSettings()
        {
            // A settings file that exists but fails to read is treated the same as a missing one.
            if (File.Exists(settingsPath) && eventDisplaySettings.ReadSettingsFromFile(settingsPath))
            {
                return;
            }
            // This overwrites whatever the unreadable file held.
            eventDisplaySettings.CreateDefaultSettingsFile(settingsPath);
            if (!eventDisplaySettings.ReadSettingsFromFile(settingsPath))
            {
                // Even the freshly written defaults could not be read; this is reported, but the
                // window still opens.
                ReportFailure(ErrorStatus.CorruptedSettingsFile);
            }
        }

        /// <summary>
        /// Builds the record-type checkboxes (one per type the settings file holds, labelled with
        /// its Description, in label order) and the four pin rows.
        /// </summary>
        private void CreateDisplayControls()
        {
            flp_RecordTypes.SuspendLayout();
            // Continuation, DinStatus and Unknown records get no checkbox; the rest are sorted by
            // their label text, ignoring case.
            var recordTypes = ((LogRecordFormats[])Enum.GetValues(typeof(LogRecordFormats)))
                .Where(x => x != LogRecordFormats.ContinuationRecord && x != LogRecordFormats.DinStatusRecord && x != LogRecordFormats.UnknownEventRecord)
                .OrderBy(x => GetDescription(x), StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            // Every checkbox gets the width of the longest label, so they line up in columns
            // whatever font the platform uses.
            int checkBoxWidth = recordTypes.Select(x => GetDescription(x)).Concat(new[] { EventDisplaySettings.InfoString })
                .Max(x => TextRenderer.MeasureText(x, Font).Width) + 28;
            // The 28 added to the widest label leaves room for the check box glyph and padding.
            foreach (LogRecordFormats recordType in recordTypes)
            {
                CheckBox checkBox = CreateCheckBox("chk_" + recordType, GetDescription(recordType), checkBoxWidth);
                // Tag carries the record type, so one shared handler serves every checkbox.
                checkBox.Tag = recordType;
                checkBox.CheckedChanged += chk_RecordType_CheckedChanged;
                chk_RecordTypes.Add(recordType, checkBox);
                flp_RecordTypes.Controls.Add(checkBox);
            }
            // The Information checkbox goes last, after the sorted record types, and has the same
            // width.
            chk_Information = CreateCheckBox("chk_Information", EventDisplaySettings.InfoString, checkBoxWidth);
            chk_Information.CheckedChanged += chk_Information_CheckedChanged;
            flp_RecordTypes.Controls.Add(chk_Information);
            flp_RecordTypes.ResumeLayout(false);
            // Room for two columns of checkboxes and a scroll bar.
            grp_Display.Width = Math.Max(grp_Display.Width, 2 * (checkBoxWidth + 6) + SystemInformation.VerticalScrollBarWidth + 12);

            pnl_Pins.SuspendLayout();
            // Rows are 28 px apart starting at y = 26, below lbl_Pins; for example, index 2 (Pin
            // 3) sits at y = 82.
            for (int pin = 0; pin < EventDisplaySettings.maxNumberOfPins; pin++)
            {
                int top = 26 + pin * 28;
                var lbl_Pin = new Label();
                lbl_Pin.AutoSize = true;
                lbl_Pin.Location = new Point(6, top + 4);
                lbl_Pin.Name = "lbl_Pin" + (pin + 1);
                lbl_Pin.Text = "Pin " + (pin + 1);

                var cBox_Pin = new ComboBox();
                cBox_Pin.DropDownStyle = ComboBoxStyle.DropDownList;
                cBox_Pin.Location = new Point(50, top);
                cBox_Pin.Name = "cBox_Pin" + (pin + 1) + "Status";
                cBox_Pin.Size = new Size(80, 21);
                // Tag holds the zero-based pin index that the handlers pass to SetPinStatus and
                // SetPinName.
                cBox_Pin.Tag = pin;
                // The items are the enum values themselves, so SelectedItem can be set and read as
                // a RiseFallStatus.
                foreach (RiseFallStatus status in Enum.GetValues(typeof(RiseFallStatus)))
                {
                    cBox_Pin.Items.Add(status);
                }
                cBox_Pin.SelectedIndexChanged += cBox_PinStatus_SelectedIndexChanged;

                var txt_Pin = new TextBox();
                txt_Pin.Location = new Point(140, top);
                txt_Pin.Name = "txt_Pin" + (pin + 1) + "Name";
                // Example: a 358-wide panel gives 212; a narrower panel still gets at least 120,
                // and the right anchor then stretches the box with the panel.
                txt_Pin.Size = new Size(Math.Max(120, pnl_Pins.ClientSize.Width - 146), 20);
                txt_Pin.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                txt_Pin.Tag = pin;
                txt_Pin.TextChanged += txt_PinName_TextChanged;

                cBox_PinStatus[pin] = cBox_Pin;
                txt_PinName[pin] = txt_Pin;
                pnl_Pins.Controls.Add(lbl_Pin);
                pnl_Pins.Controls.Add(cBox_Pin);
                pnl_Pins.Controls.Add(txt_Pin);
            }
            pnl_Pins.ResumeLayout(false);
        }

        private static CheckBox CreateCheckBox(string name, string text, int width)
        {
            var checkBox = new CheckBox();
            // AutoSize is off so that every checkbox keeps the shared width and the columns line
            // up.
            checkBox.AutoSize = false;
            checkBox.Name = name;
            checkBox.Size = new Size(width, 20);
            checkBox.Margin = new Padding(3, 1, 3, 1);
            checkBox.Text = text;
            checkBox.UseVisualStyleBackColor = true;
            return checkBox;
        }

        /// <summary>
        /// The [Description] text of a record type, or its name when it has none.
        /// </summary>
        private static string GetDescription(LogRecordFormats recordType)
        {
            // The enum's field is read through reflection; a value with no matching field, or no
            // attribute, falls back to the name.
            FieldInfo field = typeof(LogRecordFormats).GetField(recordType.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? recordType.ToString();
        }

        /// <summary>
        /// Puts the settings into the controls without their change handlers acting on it.
        /// </summary>
        private void ApplySettingsToControls()
        {
            isUpdatingControls = true;
            try
            {
                foreach (KeyValuePair<LogRecordFormats, CheckBox> pair in chk_RecordTypes)
                {
                    pair.Value.Checked = eventDisplaySettings.RetrieveStatusFromRecordType(pair.Key);
                }
                chk_Information.Checked = eventDisplaySettings.InformationRecord;
                for (int pin = 0; pin < EventDisplaySettings.maxNumberOfPins; pin++)
                {
                    // When the settings hold no pin arrays, the pins show Both and an empty name.
                    cBox_PinStatus[pin].SelectedItem = eventDisplaySettings.RiseFallPinStatus?[pin] ?? RiseFallStatus.Both;
                    txt_PinName[pin].Text = eventDisplaySettings.PinNames?[pin] ?? "";
                }
            }
            finally
            {
                // Reset in finally, so an exception while applying cannot leave every handler
                // switched off.
                isUpdatingControls = false;
            }
        }

        private void chk_RecordType_CheckedChanged(object sender, EventArgs e)
        {
            if (isUpdatingControls)
            {
                return;
            }
            var checkBox = (CheckBox)sender;
            eventDisplaySettings.SetPropertyFromEnum((LogRecordFormats)checkBox.Tag, checkBox.Checked);
            SettingsChanged();
        }

        private void chk_Information_CheckedChanged(object sender, EventArgs e)
        {
            if (isUpdatingControls)
            {
                return;
            }
            eventDisplaySettings.InformationRecord = chk_Information.Checked;
            SettingsChanged();
        }

        private void cBox_PinStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // A cleared selection, with no RiseFallStatus item selected, is ignored as well.
            if (isUpdatingControls || !(comboBox.SelectedItem is RiseFallStatus status))
            {
                return;
            }
            eventDisplaySettings.SetPinStatus((int)comboBox.Tag, status);
            SettingsChanged();
        }

        private void txt_PinName_TextChanged(object sender, EventArgs e)
        {
            if (isUpdatingControls)
            {
                return;
            }
            var textBox = (TextBox)sender;
            // Every keystroke updates the name, rebuilds the grid and rewrites the settings file.
            eventDisplaySettings.SetPinName((int)textBox.Tag, textBox.Text);
            SettingsChanged();
        }

        private void SettingsChanged()
        {
            RefreshEventGrid();
            // During a load the status line keeps its loading text, and before any load there is
            // no count to show.
            if (loadedRecords != null && !isLoading)
            {
                lbl_Status.Text = ShownRecordsText();
            }
            // Written on every change, so the file always matches the controls.
            eventDisplaySettings.WriteSettingsToIniFile(settingsPath);
        }

        private string ShownRecordsText()
        {
            // Rows.Count is the rows shown after filtering; loadedRecords.Count - 1 leaves out the
            // header-only record.
            return string.Format("{0} of {1} event records shown.", dgv_Events.Rows.Count, loadedRecords.Count - 1);
        }

        /// <summary>
        /// Refills the grid from the loaded records with the current settings.
        /// </summary>
        private void RefreshEventGrid()
        {
            dgv_Events.SuspendLayout();
            // Cleared even when nothing is loaded, which leaves an empty grid.
            dgv_Events.Rows.Clear();
            if (loadedRecords != null)
            {
                List<string[]> rows = GetRowsToDisplay(loadedRecords);
                // All rows are built first and added in one AddRange call rather than one at a
                // time.
                var gridRows = new DataGridViewRow[rows.Count];
                for (int i = 0; i < rows.Count; i++)
                {
                    var gridRow = new DataGridViewRow();
                    gridRow.CreateCells(dgv_Events, rows[i]);
                    gridRows[i] = gridRow;
                }
                dgv_Events.Rows.AddRange(gridRows);
            }
            dgv_Events.ResumeLayout();
        }

        /// <summary>
        /// The rows CSVWriter.WriteToCSVFile would write with the current settings, each as the six
        /// column texts formatted as CSVWriter formats them, from record 1 on.
        /// </summary>
        private List<string[]> GetRowsToDisplay(List<EventRecord> eventRecords)
        {
            var rows = new List<string[]>(eventRecords.Count);
            // Starts at 1 to skip the header-only record at index 0.
            for (int i = 1; i < eventRecords.Count; i++)
            {
                EventRecord eventRecord = eventRecords[i];
                string details = CSVWriter.GetDetailsToWrite(eventRecord, eventDisplaySettings);
                // A null detail text is taken as a record the settings hide, so it gets no row.
                if (details == null)
                {
                    continue;
                }

                // string.Format("{0}", …) turns a null field into an empty string instead of
                // throwing.
                rows.Add(new[]
                {
                    string.Format("{0}", eventRecord.EventNumber),
                    string.Format("{0}", eventRecord.TimeStamp),
                    string.Format("{0}", eventRecord.TimeMsFromMidnight),
                    string.Format("{0}", eventRecord.TimeSource),
                    string.Format("{0}", eventRecord.EventType),
                    string.Format("{0}", details)
                });
            }
            return rows;
        }

        private void ReportFailure(ErrorStatus status)
        {
            // The same text goes to the status line and to showMessage.
            string message = ErrorCodeClass.GetErrorMessage(status);
            lbl_Status.Text = message;
            showMessage(message, windowTitle);
        }

        private void UpdateButtons()
        {
            btn_Load.Enabled = !isLoading;
            // Save also needs something loaded.
            btn_Save.Enabled = !isLoading && loadedRecords != null;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Keep the whole window on the screen, as platforms with larger fonts scale it up.
            Rectangle workingArea = Screen.FromControl(this).WorkingArea;
            // Shrinks the window to the working area first, then moves it so the right and bottom
            // edges lie inside; the Math.Max around the result keeps the left and top edges on
            // screen.
            Size = new Size(Math.Min(Width, workingArea.Width), Math.Min(Height, workingArea.Height));
            Location = new Point(
                Math.Max(workingArea.Left, Math.Min(Left, workingArea.Right - Width)),
                Math.Max(workingArea.Top, Math.Min(Top, workingArea.Bottom - Height)));
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // Started here rather than in the constructor, so the window is visible and the
            // progress form can be placed over it; StartupLoad is kept so a caller can await it.
            if (startupFiles != null && startupFiles.Length > 0)
            {
                StartupLoad = LoadFilesAsync(startupFiles);
            }
        }

        /// <summary>
        /// async void because it is an event handler; LoadFilesAsync shows its own failures in
        /// messages.
        /// </summary>
        private async void btn_Load_Click(object sender, EventArgs e)
        {
            string[] files;
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Multiselect = true;
                openFileDialog.Filter = openFileFilter;
                openFileDialog.Title = "Choose an .NLE log or a set of .DF1 files";
                if (loadedFileName != null)
                {
                    // The dialog starts in the folder of the last loaded file.
                    openFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(loadedFileName));
                }
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                files = openFileDialog.FileNames;
            }
            await LoadFilesAsync(files);
        }

        private void btn_Save_Click(object sender, EventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = saveFileFilter;
                saveFileDialog.DefaultExt = "csv";
                saveFileDialog.AddExtension = true;
                saveFileDialog.OverwritePrompt = true;
                if (loadedFileName != null)
                {
                    saveFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(loadedFileName));
                    // Example: a loaded EVENT000.DF1 suggests EVENT000.csv in the same folder.
                    saveFileDialog.FileName = Path.GetFileNameWithoutExtension(loadedFileName) + ".csv";
                }
                if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // SaveToCsv runs inside the using block, so the dialog is disposed only after the
                // write.
                SaveToCsv(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">If true, dispose of resources, otherwise false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the fixed controls; the record-type checkboxes and pin rows are
        /// added later by CreateDisplayControls into flp_RecordTypes and pnl_Pins.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnl_Top = new System.Windows.Forms.Panel();
            this.btn_Load = new System.Windows.Forms.Button();
            this.btn_Save = new System.Windows.Forms.Button();
            this.lbl_Delimiter = new System.Windows.Forms.Label();
            this.cBox_Delimiter = new System.Windows.Forms.ComboBox();
            this.lbl_Status = new System.Windows.Forms.Label();
            this.grp_Display = new System.Windows.Forms.GroupBox();
            this.flp_RecordTypes = new System.Windows.Forms.FlowLayoutPanel();
            this.pnl_Pins = new System.Windows.Forms.Panel();
            this.lbl_Pins = new System.Windows.Forms.Label();
            this.txt_Header = new System.Windows.Forms.TextBox();
            this.dgv_Events = new System.Windows.Forms.DataGridView();
            this.col_EventNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_TimeStamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_TimeMsFromMidnight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_TimeSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_EventType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Details = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnl_Top.SuspendLayout();
            this.grp_Display.SuspendLayout();
            this.pnl_Pins.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Events)).BeginInit();
            this.SuspendLayout();
            // 
            // pnl_Top
            // 
            this.pnl_Top.Controls.Add(this.lbl_Status);
            this.pnl_Top.Controls.Add(this.cBox_Delimiter);
            this.pnl_Top.Controls.Add(this.lbl_Delimiter);
            this.pnl_Top.Controls.Add(this.btn_Save);
            this.pnl_Top.Controls.Add(this.btn_Load);
            this.pnl_Top.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_Top.Location = new System.Drawing.Point(0, 0);
            this.pnl_Top.Name = "pnl_Top";
            this.pnl_Top.Size = new System.Drawing.Size(1060, 44);
            this.pnl_Top.TabIndex = 0;
            // 
            // btn_Load
            // 
            this.btn_Load.Location = new System.Drawing.Point(12, 8);
            this.btn_Load.Name = "btn_Load";
            this.btn_Load.Size = new System.Drawing.Size(110, 28);
            this.btn_Load.TabIndex = 0;
            this.btn_Load.Text = "Load files...";
            this.btn_Load.UseVisualStyleBackColor = true;
            this.btn_Load.Click += new System.EventHandler(this.btn_Load_Click);
            // 
            // btn_Save
            // 
            this.btn_Save.Location = new System.Drawing.Point(128, 8);
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Size = new System.Drawing.Size(110, 28);
            this.btn_Save.TabIndex = 1;
            this.btn_Save.Text = "Save to CSV...";
            this.btn_Save.UseVisualStyleBackColor = true;
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
            // 
            // lbl_Delimiter
            // 
            this.lbl_Delimiter.AutoSize = true;
            this.lbl_Delimiter.Location = new System.Drawing.Point(254, 15);
            this.lbl_Delimiter.Name = "lbl_Delimiter";
            this.lbl_Delimiter.Size = new System.Drawing.Size(50, 13);
            this.lbl_Delimiter.TabIndex = 2;
            this.lbl_Delimiter.Text = "Delimiter:";
            // 
            // cBox_Delimiter
            // 
            this.cBox_Delimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBox_Delimiter.FormattingEnabled = true;
            this.cBox_Delimiter.Items.AddRange(new object[] {
            Event_File_Reader_9_2.Delimiter.Comma,
            Event_File_Reader_9_2.Delimiter.Tab});
            this.cBox_Delimiter.Location = new System.Drawing.Point(310, 11);
            this.cBox_Delimiter.Name = "cBox_Delimiter";
            this.cBox_Delimiter.Size = new System.Drawing.Size(90, 21);
            this.cBox_Delimiter.TabIndex = 3;
            this.cBox_Delimiter.SelectedIndex = 0;
            // 
            // lbl_Status
            // 
            this.lbl_Status.AutoSize = true;
            this.lbl_Status.Location = new System.Drawing.Point(420, 15);
            this.lbl_Status.Name = "lbl_Status";
            this.lbl_Status.Size = new System.Drawing.Size(87, 13);
            this.lbl_Status.TabIndex = 4;
            this.lbl_Status.Text = "No files loaded.";
            this.lbl_Status.UseMnemonic = false;
            // 
            // grp_Display
            // 
            this.grp_Display.Controls.Add(this.flp_RecordTypes);
            this.grp_Display.Controls.Add(this.pnl_Pins);
            this.grp_Display.Dock = System.Windows.Forms.DockStyle.Right;
            this.grp_Display.Location = new System.Drawing.Point(696, 44);
            this.grp_Display.Name = "grp_Display";
            this.grp_Display.Size = new System.Drawing.Size(364, 656);
            this.grp_Display.TabIndex = 3;
            this.grp_Display.TabStop = false;
            this.grp_Display.Text = "Show these events";
            // 
            // flp_RecordTypes
            // 
            this.flp_RecordTypes.AutoScroll = true;
            this.flp_RecordTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flp_RecordTypes.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.flp_RecordTypes.Location = new System.Drawing.Point(3, 16);
            this.flp_RecordTypes.Name = "flp_RecordTypes";
            this.flp_RecordTypes.Size = new System.Drawing.Size(358, 487);
            this.flp_RecordTypes.TabIndex = 0;
            this.flp_RecordTypes.WrapContents = true;
            // 
            // pnl_Pins
            // 
            this.pnl_Pins.Controls.Add(this.lbl_Pins);
            this.pnl_Pins.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_Pins.Location = new System.Drawing.Point(3, 503);
            this.pnl_Pins.Name = "pnl_Pins";
            this.pnl_Pins.Size = new System.Drawing.Size(358, 150);
            this.pnl_Pins.TabIndex = 1;
            // 
            // lbl_Pins
            // 
            this.lbl_Pins.AutoSize = true;
            this.lbl_Pins.Location = new System.Drawing.Point(6, 6);
            this.lbl_Pins.Name = "lbl_Pins";
            this.lbl_Pins.Size = new System.Drawing.Size(230, 13);
            this.lbl_Pins.TabIndex = 0;
            this.lbl_Pins.Text = "Digital input pins: edges shown and event name";
            // 
            // txt_Header
            // 
            this.txt_Header.Dock = System.Windows.Forms.DockStyle.Top;
            this.txt_Header.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.25F);
            this.txt_Header.Location = new System.Drawing.Point(0, 44);
            this.txt_Header.Multiline = true;
            this.txt_Header.Name = "txt_Header";
            this.txt_Header.ReadOnly = true;
            this.txt_Header.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txt_Header.Size = new System.Drawing.Size(696, 130);
            this.txt_Header.TabIndex = 1;
            this.txt_Header.WordWrap = false;
            // 
            // dgv_Events
            // 
            this.dgv_Events.AllowUserToAddRows = false;
            this.dgv_Events.AllowUserToDeleteRows = false;
            this.dgv_Events.AllowUserToResizeRows = false;
            this.dgv_Events.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_Events.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Events.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_EventNumber,
            this.col_TimeStamp,
            this.col_TimeMsFromMidnight,
            this.col_TimeSource,
            this.col_EventType,
            this.col_Details});
            this.dgv_Events.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_Events.Location = new System.Drawing.Point(0, 174);
            this.dgv_Events.Name = "dgv_Events";
            this.dgv_Events.ReadOnly = true;
            this.dgv_Events.RowHeadersVisible = false;
            this.dgv_Events.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Events.Size = new System.Drawing.Size(696, 526);
            this.dgv_Events.TabIndex = 2;
            // 
            // col_EventNumber
            // 
            this.col_EventNumber.HeaderText = "Event number";
            this.col_EventNumber.Name = "col_EventNumber";
            this.col_EventNumber.ReadOnly = true;
            this.col_EventNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_EventNumber.Width = 80;
            // 
            // col_TimeStamp
            // 
            this.col_TimeStamp.HeaderText = "Time stamp";
            this.col_TimeStamp.Name = "col_TimeStamp";
            this.col_TimeStamp.ReadOnly = true;
            this.col_TimeStamp.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_TimeStamp.Width = 150;
            // 
            // col_TimeMsFromMidnight
            // 
            this.col_TimeMsFromMidnight.HeaderText = "Time (ms from midnight)";
            this.col_TimeMsFromMidnight.Name = "col_TimeMsFromMidnight";
            this.col_TimeMsFromMidnight.ReadOnly = true;
            this.col_TimeMsFromMidnight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_TimeMsFromMidnight.Width = 140;
            // 
            // col_TimeSource
            // 
            this.col_TimeSource.HeaderText = "Time source";
            this.col_TimeSource.Name = "col_TimeSource";
            this.col_TimeSource.ReadOnly = true;
            this.col_TimeSource.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_TimeSource.Width = 80;
            // 
            // col_EventType
            // 
            this.col_EventType.HeaderText = "Event type";
            this.col_EventType.Name = "col_EventType";
            this.col_EventType.ReadOnly = true;
            this.col_EventType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_EventType.Width = 130;
            // 
            // col_Details
            // 
            this.col_Details.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Details.HeaderText = "Details";
            this.col_Details.Name = "col_Details";
            this.col_Details.ReadOnly = true;
            this.col_Details.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1060, 700);
            // Docking is laid out from the last control added: the top bar, then the settings
            // panel on the right, then the header, and the grid fills what is left.
            this.Controls.Add(this.dgv_Events);
            this.Controls.Add(this.txt_Header);
            this.Controls.Add(this.grp_Display);
            this.Controls.Add(this.pnl_Top);
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "Form1";
            this.Text = "Event File Reader";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.pnl_Top.ResumeLayout(false);
            this.pnl_Top.PerformLayout();
            this.grp_Display.ResumeLayout(false);
            this.pnl_Pins.ResumeLayout(false);
            this.pnl_Pins.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Events)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
