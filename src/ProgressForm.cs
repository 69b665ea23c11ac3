/*
 * Shows a borderless, dark modal progress dialog for a BackgroundWorker it is handed. Its texts
 * come from Languages\videoeditor.ini beside the executable, with English defaults. Worker
 * progress moves the bar and, when a user state is attached, the caption line. Completion sets
 * DialogResult and closes the form. Cancel only asks the worker to stop, and the form still waits
 * for completion.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZipInterop
{
    /// <summary>
    /// Picks the title and caption texts; ZipComClient passes the same value to the worker as its
    /// DoWork argument.
    /// </summary>
    public enum ProcessType
    {
        ZIP_PROCESS,
        UNZIP_PROCESS,
        UNZIP_PROCESS_EX,

    };

    public partial class ProgressForm : Form
    {

        BackgroundWorker backgroundWorker;

        ProcessType m_eProcessType;
        DPI m_dpi = new DPI();
        IniFileReader m_iniReader; 
        public ProgressForm(BackgroundWorker worker, ProcessType eProcessType)
        {
            InitializeComponent();
            // A missing file or key makes each ReadString fall back to its default text.
            string strLangPath = Application.StartupPath + "\\Languages\\videoeditor.ini";
            m_iniReader = new IniFileReader(strLangPath);
            ControlBox = false;
            BackColor = Color.FromArgb(30, 37, 43);
            BtnCancel.BackColor = Color.FromArgb(30, 37, 43);
            BtnCancel.ForeColor = Color.FromArgb(222, 224, 226);
            BtnCancel.FlatStyle = FlatStyle.Flat;
            BtnCancel.FlatAppearance.BorderSize = 1;
            BtnCancel.FlatAppearance.BorderColor = Color.FromArgb(20, 115, 230);
            BtnCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(20, 115, 230);
            BtnCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(20, 115, 230);
            lblTitle.BackColor = Color.FromArgb(17, 20, 23);
            
            progressZip.BackColor = Color.FromArgb(55, 67, 75);

            BtnCancel.Text = m_iniReader.ReadString("Common", "IDS_APP_CANCEL", "Cancel");

            m_eProcessType = eProcessType;
            switch (m_eProcessType)
            {
                case ProcessType.ZIP_PROCESS:
                    Text = m_iniReader.ReadString("CommonDialog", "IDS_COMMON_DLG_EXPORT_PACKAGING", "Packaging Project");
                    break;
                case ProcessType.UNZIP_PROCESS:
                    Text = m_iniReader.ReadString("CommonDialog", "IDS_COMMON_DLG_IMPORT_UNPACKAGING", "UnPackaging Project");
                    break;
                case ProcessType.UNZIP_PROCESS_EX:
                    Text = m_iniReader.ReadString("CommonDialog", "IDS_COMMON_DLG_IMPORT_CONTENT_PACK_UNPACKAGING", "Jalromex Content Pack");
                    break;
                default:
                    Text = "";
                    break;

            }
            // lblTitle carries the form Text because FormBorderStyle.None hides the system
            // caption.
            lblTitle.Text = Text;


            // Subscribing in the constructor lets ZipComClient start the worker right after
            // construction, before ShowDialog, without missing events; they wait for the dialog's
            // message loop.
            backgroundWorker = worker;
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Maps the outcome to the result ZipComClient checks. An exception is shown and becomes
        /// Cancel, e.Cancel set in DoWork becomes Cancel, and anything else is OK. Close ends
        /// ShowDialog.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                DialogResult = DialogResult.Cancel;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            Close();

        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar.Value accepts only 0 to Maximum, 100 by default here, so reported
            // percentages must stay in that range.
            progressZip.Value = e.ProgressPercentage;

            // Reports without a user state, such as per-chunk updates, move only the bar and keep
            // the last caption.
            if (e.UserState != null)
            { 
	            string strInfo = "";
	            switch (m_eProcessType)
	            {
	                case ProcessType.ZIP_PROCESS:
                        strInfo = m_iniReader.ReadString("CommonDialog", "IDS_COMMON_DLG_EXPORT_COMPRESSING", "Compressing") + " " + e.UserState.ToString();
	                    break;
	                case ProcessType.UNZIP_PROCESS:
                        strInfo = m_iniReader.ReadString("CommonDialog", "IDS_COMMON_DLG_IMPORT_DECOMPRESSING", "Decompressing") + " " + e.UserState.ToString();
	                    break;
	                case ProcessType.UNZIP_PROCESS_EX:
                        strInfo = m_iniReader.ReadString("CommonDialog", "IDS_COMMON_DLG_IMPORT_CONTENT_PACK_DECOMPRESSING", "Unpacking:") + " " + e.UserState.ToString();
	                    break;
	                default:
	                    Text = "";
	                    break;
	            }
	            lblInfo.Text = strInfo;
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending, which the zip loops poll. The dialog
            // closes later through RunWorkerCompleted, and the disabled button blocks further
            // requests.
            backgroundWorker.CancelAsync();
            BtnCancel.Enabled = false;
        }

        private void ProgressForm_Paint(object sender, PaintEventArgs e)
        {
            FillRectangle(e);
            DrawRectangle(e);
        }

        private void FillRectangle(PaintEventArgs e)
        {
            using (Brush titleBrush = new SolidBrush(Color.FromArgb(17, 20, 23)))
            {
                // A 30-pixel strip at 96 DPI, scaled, painted in lblTitle's back colour across the
                // top.
                Rectangle rect = new Rectangle(0, 0, this.Width, m_dpi.ScaleY(30));
                e.Graphics.FillRectangle(titleBrush, rect);
            }

        }

        private void DrawRectangle(PaintEventArgs e)
        {
            using (Pen newPen = new Pen(Color.FromArgb(24, 131, 215), m_dpi.ScaleX(2)))
            {
                Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
                e.Graphics.DrawRectangle(newPen, rect);
            }
        }

    }
}
