/*
 * Converts pixel sizes laid out for 96 DPI to the screen's DPI, re-reading it on every Scale call.
 * At 144 DPI, ScaleX(2) returns 3.
 */
using System;
using System.Drawing;

namespace ZipInterop
{
    class DPI
    {
        private float fDPI_X = m_nDefaultDPI_X;
        private float fDPI_Y = m_nDefaultDPI_Y;

        private const uint m_nDefaultDPI_X = 96;
        private const uint m_nDefaultDPI_Y = 96;

        public void InitDPI()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                fDPI_X = graphics.DpiX;
                fDPI_Y = graphics.DpiY;
            }
        }

        public int ScaleX(int x)
        {
            InitDPI();
            // The cast truncates, so ScaleX(3) at 120 DPI gives 3.75 and returns 3.
            return (int)(x * fDPI_X / m_nDefaultDPI_X);
        }

        public int ScaleY(int y)
        {
            InitDPI();
            return (int)(y * fDPI_Y / m_nDefaultDPI_Y);
        }
    }
}
