/*
 * Drives a dialog that lifts a set of accounts with one shared reason. The view fills Accounts and
 * Reason, and LiftCommand runs the lifts inside a busy action labelled "Lifting...", showing a
 * status line for each account. A failed lift puts the backend's exception message into
 * ErrorMessage; when every lift succeeds, LiftSucceeded is set and IsOpen is cleared so the view
 * can close.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel {
	public class LiftViewModel : ManagedViewModel<LiftViewModel> {

		private string _reason;
		public string Reason {
			get { return _reason; }
			set { _reason = value; Notify("Reason"); }
		}

		private bool _liftSucceeded;
		public bool LiftSucceeded {
			get { return _liftSucceeded; }
			set { _liftSucceeded = value; Notify("LiftSucceeded"); }
		}

		private ObservableCollection<UserRecordViewModel> _accounts;
		public ObservableCollection<UserRecordViewModel> Accounts {
			get { return _accounts; }
			set { _accounts = value; Notify("Accounts"); }
		}

		private string _errorMessage;
		public string ErrorMessage {
			get { return _errorMessage; }
			set { _errorMessage = value; Notify("ErrorMessage"); }
		}

		private bool _isOpen;
		public bool IsOpen {
			get { return _isOpen; }
			set { _isOpen = value; Notify("IsOpen"); }
		}

		public UiCommand LiftCommand { get; set; }
		public LiftViewModel() {
			LiftCommand = new UiCommand();
			LiftCommand.OnExecution += LiftCommand_OnExecution;
			// A new dialog starts open and not yet succeeded; IsOpen turning false is the signal
			// that all lifts went through.
			LiftSucceeded = false;
			IsOpen = true;
		}

		private void LiftCommand_OnExecution(object sender, uneX.Hurricane.Xaml.UiCommandEventArgs<object> e) {
			// A null, empty or whitespace-only reason does nothing at all: no busy action starts
			// and no error message is set.
			if (!string.IsNullOrWhiteSpace(Reason)) {
				DoBusyAction(() => {
					// Accounts are lifted one after another; the first failure returns, so later
					// accounts stay untouched, earlier lifts are not undone and the dialog stays open.
					foreach (var record in Accounts) {
						// Status text for each account, e.g. "Applying lift to account 'abc'..."
						// while it is processed.
						PopupMessage(string.Format("Applying lift to account '{0}'...", record.AccountName));
						var result = record.Lift(Reason);
						if (!result.RequestSucceeded) {
							// Only the failing account's message is kept. Running the command
							// again starts over from the first account, including ones already
							// lifted.
							ErrorMessage = result.ExceptionMessage;
							return;
						}
					}
					// Marshalled to the UI thread because the busy action runs off it. This step
					// runs only when every lift succeeded.
					ExecuteInUiThread(() => {
						LiftSucceeded = true;
						IsOpen = false;
					}, DispatcherPriority.Background);
				}, null, "Lifting...", false);
			}
		}

		protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs) {
		}
		protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs) {
		}
		protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent) {
		}
	}
}
