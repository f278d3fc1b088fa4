using System;
using System.Diagnostics;
using System.IO;

namespace Library.Forms
{
    /// <summary>
    /// The system's on-screen keyboard (osk.exe), a separate window that types into the focused
    /// box. Close closes only the keyboard that Open started, and may be called at any time.
    /// </summary>
    public class KeyboardForm
    {
        private Process _process;

        /// <summary>
        /// A 32-bit program on 64-bit Windows reaches the 64-bit System32 through Sysnative.
        /// osk.exe asks for UI access, so it is started through the shell.
        /// </summary>
        public void Open()
        {
            string folder = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? "Sysnative" : "System32";
            var info = new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), folder, "osk.exe"));
            info.UseShellExecute = true;
            _process = Process.Start(info);
        }

        public void Close()
        {
            if (_process == null)
                return;
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
            _process = null;
        }
    }
}
