/*
 * Code-behind for the warn dialog that OpenWarnWindow shows modally with a WarnViewModel. The
 * close button closes the window directly.
 */
using System.Windows;
using System.Windows.Controls;
using uneX.Hurricane.Xaml.Custom.Windows;


namespace NeocronSuite.Plugins.AccountManagement.Windows
{
    /// <summary>
    /// Interaction logic for WarnWindow.xaml
    /// </summary>
    public partial class WarnWindow : CiWindow
    {
        public WarnWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
