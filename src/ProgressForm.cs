/*
 * A small dialog that shows a progress bar, two status labels and a Cancel button while files are
 * processed. The controls are public so that outside code can update them. The constructor sets
 * the bar's maximum to the file count, so a Value equal to that count shows a full bar. Cancel
 * sets IsCancelSelected before raising OnCancel, so event handlers and code that polls the flag
 * see the same state.
 */
using System;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    public class ProgressForm : Form
    {
        public Button btn_Cancel;
        public ProgressBar progressBar1;
        public Label lbl_fileStatus;
        public Label lbl_TimeEstimate;

        public event EventHandler OnCancel;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private int NumberOfFiles { get; set; }
        public bool IsCancelSelected { get; private set; }
        public ProgressForm(int numberOfFiles)
        {
            // InitializeComponent must run first, because progressBar1 is created there.
            InitializeComponent();
            NumberOfFiles = numberOfFiles;
            progressBar1.Maximum = NumberOfFiles;
        }
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            IsCancelSelected = true;
            // Raised with the button as sender; nothing happens when no handler is attached.
            OnCancel?.Invoke(sender, e);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region VS generated
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lbl_fileStatus = new System.Windows.Forms.Label();
            this.lbl_TimeEstimate = new System.Windows.Forms.Label();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(56, 79);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(455, 21);
            this.progressBar1.TabIndex = 0;
            // 
            // lbl_fileStatus
            // 
            this.lbl_fileStatus.AutoSize = true;
            this.lbl_fileStatus.Location = new System.Drawing.Point(84, 34);
            this.lbl_fileStatus.Name = "lbl_fileStatus";
            this.lbl_fileStatus.Size = new System.Drawing.Size(78, 13);
            this.lbl_fileStatus.TabIndex = 2;
            this.lbl_fileStatus.Text = "Processing file ";
            // 
            // lbl_TimeEstimate
            // 
            this.lbl_TimeEstimate.AutoSize = true;
            this.lbl_TimeEstimate.Location = new System.Drawing.Point(84, 57);
            this.lbl_TimeEstimate.Name = "lbl_TimeEstimate";
            this.lbl_TimeEstimate.Size = new System.Drawing.Size(126, 13);
            this.lbl_TimeEstimate.TabIndex = 3;
            this.lbl_TimeEstimate.Text = "Estimated time remaining:";
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(214, 120);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(151, 36);
            this.btn_Cancel.TabIndex = 4;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(573, 174);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.lbl_TimeEstimate);
            this.Controls.Add(this.lbl_fileStatus);
            this.Controls.Add(this.progressBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ProgressForm";
            this.Text = "Processing file updates";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
