/*
 * Code-behind for the account overview list. Double-clicking a record runs the MainViewModel's
 * DetailsCommand with no parameter, so the command works from the view model's own selection. With
 * any other DataContext, the double-click does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NeocronSuite.Contracts.PluginEnums;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.ViewModel;

namespace NeocronSuite.Plugins.AccountManagement.View
{
    /// <summary>
    /// Interaction logic for AccountManagementOverView.xaml
    /// </summary>
    public partial class AccountManagementOverView : UserControl
    {
        public AccountManagementOverView()
        {
            AccountStateColors.Init();
            InitializeComponent();
        }

        private void UserRecords_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(this.DataContext is MainViewModel mainVm))
            {
                return;
            }

            mainVm.DetailsCommand.Execute(null);
        }

    }
}
