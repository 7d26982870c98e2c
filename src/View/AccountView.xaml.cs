/*
 * Code-behind for a single account's view. Clicking a hyperlink whose DataContext is a
 * ConnectionLogViewModel marks the event handled, so it goes no further, and runs that
 * connection's ShowUserLocation command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.ViewModel;

namespace NeocronSuite.Plugins.AccountManagement.View
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : UserControl
    {
        public AccountView()
        {
            AccountStateColors.Init();
            InitializeComponent();
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is Hyperlink linkElement) || !(linkElement.DataContext is ConnectionLogViewModel connection))
            {
                return;
            }

            e.Handled = true;
            connection.ShowUserLocation.Execute(null);

        }
    }
}
