using System;
using System.Windows;

namespace Library.Common
{
    public static class WinScale
    {
        /// <summary>
        /// Resizes the window, keeping its proportions, to the largest size that fits the screen's
        /// work area, and centres it there. The window's own layout then scales its content to the
        /// new size. Example: 1280 x 950 in a 1024 x 738 work area becomes about 994 x 738.
        /// </summary>
        public static void AdjustScale(Window window)
        {
            Rect area = SystemParameters.WorkArea;
            double scale = Math.Min(area.Width / window.Width, area.Height / window.Height);
            window.Width = window.Width * scale;
            window.Height = window.Height * scale;
            window.Left = area.Left + (area.Width - window.Width) / 2;
            window.Top = area.Top + (area.Height - window.Height) / 2;
        }
    }
}
