/*
 * Shows the given recording prefixes in a drop-down list and, when Select is clicked with an item
 * chosen, raises ChooseRecording with that item's text. Clicking with nothing chosen does nothing,
 * and the click handler never closes the form, so the subscriber decides what happens next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    public class ChooseRecordingSet : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ComboBox cBox_RecordingPrefixes;
        private Button btn_Select;

        /// <summary>
        /// Raised only from btn_Select_Click; the args carry the chosen item's ToString() text.
        /// </summary>
        public event EventHandler<RecordingSelectedEventArgs> ChooseRecording;
        /// <summary>
        /// Prefixes are added in list order after InitializeComponent has created the combo box;
        /// duplicates are added as-is and a null list throws at prefixes.Count.
        /// </summary>
        public ChooseRecordingSet(List<string> prefixes)
        {
            InitializeComponent();
            for (int i = 0; i < prefixes.Count; i++)
            {
                cBox_RecordingPrefixes.Items.Add(prefixes[i]);
            }
        }
        private void btn_Select_Click(object sender, EventArgs e)
        {
            // No selection means no event, so subscribers never receive a null prefix.
            if (cBox_RecordingPrefixes.SelectedItem == null)
            {
                return;
            }
            ChooseRecording?.Invoke(this, new RecordingSelectedEventArgs(cBox_RecordingPrefixes.SelectedItem.ToString()));
        }
        /// <summary>
        ///  Clean up any resources being used. 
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.cBox_RecordingPrefixes = new System.Windows.Forms.ComboBox();
            this.btn_Select = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(68, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(170, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please choose a set of recordings:";
            // 
            // cBox_RecordingPrefixes
            // 
            this.cBox_RecordingPrefixes.FormattingEnabled = true;
            this.cBox_RecordingPrefixes.Location = new System.Drawing.Point(244, 24);
            this.cBox_RecordingPrefixes.Name = "cBox_RecordingPrefixes";
            this.cBox_RecordingPrefixes.Size = new System.Drawing.Size(86, 21);
            this.cBox_RecordingPrefixes.TabIndex = 1;
            // 
            // btn_Select
            // 
            this.btn_Select.Location = new System.Drawing.Point(179, 64);
            this.btn_Select.Name = "btn_Select";
            this.btn_Select.Size = new System.Drawing.Size(121, 35);
            this.btn_Select.TabIndex = 2;
            this.btn_Select.Text = "Select";
            this.btn_Select.UseVisualStyleBackColor = true;
            this.btn_Select.Click += new System.EventHandler(this.btn_Select_Click);
            // 
            // ChooseRecordingSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 130);
            this.Controls.Add(this.btn_Select);
            this.Controls.Add(this.cBox_RecordingPrefixes);
            this.Controls.Add(this.label1);
            this.Name = "ChooseRecordingSet";
            this.Text = "ChooseRecordingSet";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Carries the prefix chosen in ChooseRecordingSet; the private setter lets only the
    /// constructor assign it.
    /// </summary>
    public class RecordingSelectedEventArgs : EventArgs
    {
        public string SelectedPrefix { get; private set; }
        public RecordingSelectedEventArgs(string prefix)
        {
            SelectedPrefix = prefix;
        }
    }
}
