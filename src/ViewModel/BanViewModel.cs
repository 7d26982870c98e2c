/*
 * View model behind the ban dialog. It collects a reason, a permanent flag and a day count, then
 * bans every account in Accounts one by one inside a busy action. On success it sets BanSucceeded
 * and clears IsOpen on the UI thread. A failed account leaves its message in ErrorMessage instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.SupportManagement;
using NeocronSuite.Core.ViewModels;
using uneX.Hurricane.Xaml;


namespace NeocronSuite.Plugins.AccountManagement.ViewModel
{
    public class BanViewModel : ManagedViewModel<BanViewModel>
    {
        private string _reason;
        private bool _isPermBan;
        private int _banDays;
        private bool _banSucceeded;
        private ObservableCollection<UserRecordViewModel> _accounts;
        private string _errorMessage;

        /// <summary>
        /// Starts true in the constructor and is set to false only after every account is banned.
        /// </summary>
        private bool _isOpen;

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

        public ObservableCollection<UserRecordViewModel> Accounts
        {
            get { return _accounts; }
            set
            {
                _accounts = value;
                Notify("Accounts");
            }
        }

        public bool BanSucceeded
        {
            get { return _banSucceeded; }
            set
            {
                _banSucceeded = value;
                Notify("BanSucceeded");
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

        public bool IsPermBan
        {
            get { return _isPermBan; }
            set
            {
                _isPermBan = value;
                Notify("IsPermBan");
            }
        }

        public int BanDays
        {
            get { return _banDays; }
            set
            {
                _banDays = value;
                Notify("BanDays");
            }
        }

        public UiCommand BanCommand { get; set; }

        public BanViewModel()
        {
            BanCommand = new UiCommand();
            // Every run of the command goes to BanCommand_OnExecution.
            BanCommand.OnExecution += BanCommand_OnExecution;
            BanSucceeded = false;
            IsPermBan = false;
            IsOpen = true;
        }


        private void BanCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            // A blank or whitespace-only reason makes the command do nothing, and it sets no error
            // message.
            if (string.IsNullOrWhiteSpace(Reason))
            {
                return;
            }

            // For a temporary ban, BanDays 7 gives a date seven days after the current local time,
            // and BanDays 0 gives the current time.
            var bandate = IsPermBan ? new DateTime(2050, 12, 31) : DateTime.Now + TimeSpan.FromDays(BanDays);


            // Accounts are banned one at a time on the busy action. The first failure stores its
            // message in ErrorMessage and returns, so later accounts are not banned and the
            // dialog stays open.
            DoBusyAction(() =>
            {
                foreach (var account in Accounts)
                {
                    PopupMessage($"Applying ban to account '{account.AccountName}'...");
                    // PermBan receives only the reason; TempBan also receives the computed date.
                    var result = IsPermBan ? account.PermBan(Reason) : account.TempBan(Reason, bandate);
                    if (!result.RequestSucceeded)
                    {
                        ErrorMessage = result.ExceptionMessage;
                        return;
                    }
                }

                // Reached only when the loop finishes without a failure, including when Accounts
                // is empty, which closes the dialog without banning anyone.
                ExecuteInUiThread(() =>
                {
                    BanSucceeded = true;
                    IsOpen = false; //close window
                }, DispatcherPriority.Background);
            }, null, "Banning...", false);
        }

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
