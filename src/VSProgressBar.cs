/*
 * Replaces native progress-bar drawing with a flat one: a thin grey border, and a blue fill inset
 * by two DPI-scaled pixels whose width follows Value relative to Maximum.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;


namespace ZipInterop
{
    public class VSProgressBar : ProgressBar
    {
        private IContainer components;
        DPI m_dpi = new DPI();
        public VSProgressBar()
        {
            InitializeComponent();
            // UserPaint routes all drawing to OnPaint; AllPaintingInWmPaint with double buffering
            // keeps frequent updates from flickering.
            this.SetStyle(
            ControlStyles.UserPaint |
            ControlStyles.ResizeRedraw |
            ControlStyles.Selectable |
            ControlStyles.SupportsTransparentBackColor |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rec = new Rectangle(0, 0, this.Width, this.Height);
            using (Pen rectPen = new Pen(Color.FromArgb(73, 90, 105), m_dpi.ScaleX(1)))
            {
                e.Graphics.DrawRectangle(rectPen, rec);
            }
            rec.Height -= m_dpi.ScaleY(4);
            // At 96 DPI a 1015-pixel bar at Value 50 of 100 gives 507.5, truncated to 507, minus 4
            // for the inset: 503.
            rec.Width = (int)(rec.Width * ((double)Value / Maximum)) - m_dpi.ScaleX(4);
            using (SolidBrush barBrush = new SolidBrush(Color.FromArgb(20, 115, 230)))
            {
                e.Graphics.FillRectangle(barBrush, m_dpi.ScaleX(2), m_dpi.ScaleY(2), rec.Width,  rec.Height);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }

}
