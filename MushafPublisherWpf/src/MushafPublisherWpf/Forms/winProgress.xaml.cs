using System;
using System.Threading.Tasks;
using System.Windows;
using Library.LibraryBLL.Services.Programs;

namespace MushafPublisherWpf.Forms
{
    /// <summary>
    /// Runs one export when shown. The bar follows the program's progress and the window closes
    /// when the program reports completion; a failed export is told in lblMessage instead.
    /// </summary>
    public partial class winProgress : Window
    {
        private Program _program;

        public winProgress(Program program)
        {
            InitializeComponent();

            _program = program;
            _program.ProgressChanged += program_ProgressChanged;
            _program.ProgressCompleted += program_ProgressCompleted;
        }

        /// <summary>
        /// Export runs off the window's thread so the bar can be drawn while it works; the
        /// program's events are passed back to the window's thread.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            pbProgress.Maximum = _program.ProgressMaximum;
            bool isExported = await Task.Run(() => _program.Export());
            if (!isExported)
            {
                lblMessage.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_ExportFailed");
                lblMessage.Visibility = Visibility.Visible;
                btnClose.Visibility = Visibility.Visible;
            }
        }
        private void program_ProgressChanged(object sender, EventArgs e)
        {
            var args = (ProgressChangedEventArgs)e;
            Dispatcher.Invoke(() =>
            {
                pbProgress.Maximum = args.Maximum;
                pbProgress.Value = args.Value;
            });
        }
        private void program_ProgressCompleted(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() => Close());
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
