using System.Reflection;
using System.Windows;

namespace MushafPublisherWpf.Forms
{
    /// <summary>
    /// Shows the program's name and version, both read from the program's assembly.
    /// </summary>
    public partial class winInformation : Window
    {
        public winInformation()
        {
            InitializeComponent();

            var name = Assembly.GetExecutingAssembly().GetName();
            Title = name.Name;
            lblName.Content = name.Name;
            lblVersion.Content = name.Version.ToString();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
