/*
 * Small fixed dialog filled by a progress bar. Callers set ProgressBarLength to the number of
 * steps, then call SetProgressValue once per item.
 */
using System.Windows.Forms;

namespace Torvoza.Controls
{
    /// <summary>
    /// 等待窗口（进度条）
    /// </summary>
    public class FormWaiting : Form
    {
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Fill, Step = 1 };

        public FormWaiting()
        {
            Text = "正在处理，请稍候……";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(360, 30);
            Controls.Add(progressBar);
        }

        /// <summary>
        /// 进度条长度
        /// </summary>
        public int ProgressBarLength
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        /// <summary>
        /// 进度前进一步
        /// </summary>
        public void SetProgressValue()
        {
            progressBar.PerformStep();
            // DoEvents lets the bar repaint while the caller's loop keeps the UI thread busy, but
            // it also processes any other pending input.
            Application.DoEvents();
        }
    }
}
