using System.Windows;

namespace MushafPublisherWpf
{
    /// <summary>
    /// The program's start: StartupUri opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
