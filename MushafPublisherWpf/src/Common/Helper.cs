namespace Library.Common
{
    /// <summary>
    /// Converts colours between WPF (System.Windows.Media) and GDI+ (System.Drawing), alpha
    /// included.
    /// </summary>
    public static class Helper
    {
        public static System.Drawing.Color GetColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        public static System.Windows.Media.Color GetColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
