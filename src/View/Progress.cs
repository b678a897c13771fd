/*
 * Shows the progress of a program update for the file described by FileOpt.publicParams, reading
 * the current position from UpGradeModel.Param.offset on each AddProgress call. A user close only
 * hides the form so it can be shown again, and ProgressOpened records whether it is loaded.
 * ClearProgressValue only raises a static flag; the bar, label and offset are reset at the next
 * label update.
 */
using BmsApplication.Model.UpGrade;
using BmsApplication.Service;
using System;
using System.Windows.Forms;

namespace BmsApplication.View
{
    public partial class Progress : Form
    {
        private static int clearProgressValueFlag = 0;
        private delegate void Label1SetText(string text);

        public Progress()
        {
            InitializeComponent();
        }

        private void Progress_Load(object sender, EventArgs e)
        {
            label1.Text = "0%";
            // The +1 keeps Maximum at least 1 for an empty file, so the percentage in AddProgress
            // never divides by zero.
            progressBar1.Maximum = FileOpt.publicParams.FileLength + 1;
            FileOpt.publicParams.ProgressOpened = 1;
        }

        public static void ClearProgressValue()
        {
            clearProgressValueFlag = 1;
        }

        private void SetProgressClear()
        {
            label1.Text = "0";
            progressBar1.Value = 0;
            UpGradeModel.Param.offset = 0;
            progressBar1.Refresh();
        }

        private void labelSetText(string text)
        {
            // The flag is cleared before the reset so that the Invoke re-entry below does not
            // reset a second time.
            if (clearProgressValueFlag > 0)
            {
                clearProgressValueFlag = 0;
                text = "0%";
                SetProgressClear();
            }
            if (this.label1.InvokeRequired)
            {
                Label1SetText label1SetText = labelSetText;
                this.Invoke(label1SetText, new object[] { text });
            }
            else
            {
                this.label1.Text = text;
            }
        }

        public void AddProgress()
        {
            // Load runs once per instance, and a hidden form is shown again for the next file, so
            // Maximum follows the file loaded now.
            progressBar1.Maximum = FileOpt.publicParams.FileLength + 1;
            if (UpGradeModel.Param.offset >= progressBar1.Maximum)
            {
                UpGradeModel.Param.offset = progressBar1.Maximum;
            }
            if (progressBar1.Value < progressBar1.Maximum)
            {
                progressBar1.Value = UpGradeModel.Param.offset;
            }
            // For example, FileLength 999 gives Maximum 1000, and offset 250 shows "25%".
            labelSetText((progressBar1.Value * 100 / progressBar1.Maximum).ToString() + "%");
        }

        private void Progress_FormClosed(object sender, FormClosedEventArgs e)
        {
            FileOpt.publicParams.ProgressOpened = 0;
        }

        private void Progress_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Application exit, shutdown and the like close the form for real.
            if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None)
            {
                return;
            }
            (sender as Form).Hide();
            // Cancelling keeps the instance alive, so FormClosed does not run and ProgressOpened
            // stays 1 while the form is hidden.
            e.Cancel = true;
        }
    }
}
