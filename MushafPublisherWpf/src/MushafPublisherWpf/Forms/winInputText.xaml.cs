using System.Windows;

namespace MushafPublisherWpf.Forms
{
    /// <summary>
    /// Asks for one line of text, read from tbValue after ShowDialog returns true. Cancel (or Esc)
    /// returns false.
    /// </summary>
    public partial class winInputText : Window
    {
        public winInputText()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
