/*
 * View model holding a collection of accounts and one selected record. Each setter raises a change
 * notification with the property's name, so bound views refresh. It has no behaviour beyond that
 * storage.
 */
using System.Collections.ObjectModel;
using NeocronSuite.Core.ViewModels;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel
{
    public class AccountDetailsViewModel : ManagedViewModel<AccountDetailsViewModel>
    {
        private UserRecordViewModel _selectedRecord;
        private ObservableCollection<UserRecordViewModel> _accounts;

        /// <summary>
        /// The names passed to Notify must match the property names exactly, since WPF bindings
        /// match on them.
        /// </summary>
        public ObservableCollection<UserRecordViewModel> Accounts
        {
            get { return _accounts; }
            set
            {
                _accounts = value;
                Notify("Accounts");
            }
        }

        public UserRecordViewModel SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                _selectedRecord = value;
                Notify("SelectedRecord");
            }
        }

        public AccountDetailsViewModel()
        {
        }


        /// <summary>
        /// This override and the next two implement ManagedViewModel's hooks for app closing, login
        /// change and session verification, and all three do nothing here.
        /// </summary>
        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
        {
        }

        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
        {
        }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
        {
        }

    }
}
