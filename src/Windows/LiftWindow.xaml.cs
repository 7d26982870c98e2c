/*
 * Code-behind for the lift dialog that OpenLiftWindow shows modally with a LiftViewModel. The
 * close button closes the window directly.
 */
using System.Windows;
using System.Windows.Controls;
using uneX.Hurricane.Xaml.Custom.Windows;


namespace NeocronSuite.Plugins.AccountManagement.Windows
{
    /// <summary>
    /// Interaction logic for LiftWindow.xaml
    /// </summary>
    public partial class LiftWindow : CiWindow
    {
        public LiftWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
