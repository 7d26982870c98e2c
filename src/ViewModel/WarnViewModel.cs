/*
 * Backs a dialog that warns a set of accounts with one reason. WarnCommand runs the warning per
 * account. It sets WarnSucceeded and closes the dialog through IsOpen only when every account
 * succeeds, and otherwise stops at the first failure and shows its message. Accounts and Reason
 * must be set before the command runs.
 */
using System.Collections.ObjectModel;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel
{
    internal class WarnViewModel : ManagedViewModel<WarnViewModel>
    {
        private ObservableCollection<UserRecordViewModel> _accounts;
        private string _reason;
        private bool _warnSucceeded;
        private string _errorMessage;

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                Notify("IsOpen");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                Notify("ErrorMessage");
            }
        }

        public bool WarnSucceeded
        {
            get { return _warnSucceeded; }
            set
            {
                _warnSucceeded = value;
                Notify("WarnSucceeded");
            }
        }

        public string Reason
        {
            get { return _reason; }
            set
            {
                _reason = value;
                Notify("Reason");
            }
        }

        public ObservableCollection<UserRecordViewModel> Accounts
        {
            get { return _accounts; }
            set
            {
                _accounts = value;
                Notify("Accounts");
            }
        }
        /// <summary>
        /// This is the backing field for IsOpen, declared apart from the others.
        /// </summary>
        private bool _isOpen;
        public UiCommand WarnCommand { get; set; }

        public WarnViewModel()
        {
            WarnSucceeded = false;
            // The dialog is opened as soon as the view model is created.
            IsOpen = true;
            WarnCommand = new UiCommand();
            WarnCommand.OnExecution += WarnCommand_OnExecution;
        }

        private void WarnCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            // A blank or whitespace reason makes the command do nothing, without setting an error
            // message.
            if (string.IsNullOrWhiteSpace(Reason)) return;

            foreach (var userRecordViewModel in Accounts)
            {
                // Accounts are warned in order. If the second of three fails, the first stays
                // warned, the third is never tried, and the dialog stays open.
                var result = userRecordViewModel.Warn(Reason);

                if (result.RequestSucceeded) continue;

                // ErrorMessage is never cleared, so text from an earlier failed run remains after
                // a later success.
                ErrorMessage = result.ExceptionMessage;
                return;
            }
            // This is reached only when every warning succeeded. An empty Accounts collection also
            // counts as success.
            WarnSucceeded = true;
            IsOpen = false;
        }

        /// <summary>
        /// These overrides are empty, so app closing, login changes and session checks do not
        /// affect this dialog.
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
