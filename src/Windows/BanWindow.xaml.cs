/*
 * Code-behind for the ban dialog that OpenBanWindow shows modally with a BanViewModel. The close
 * button closes the window directly.
 */
using System.Windows;
using System.Windows.Controls;
using uneX.Hurricane.Xaml.Custom.Windows;


namespace NeocronSuite.Plugins.AccountManagement.Windows
{
    /// <summary>
    /// Interaction logic for BanWindow.xaml
    /// </summary>
    public partial class BanWindow : CiWindow
    {
        public BanWindow()
        {
            InitializeComponent();
        }


        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
