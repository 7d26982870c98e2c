/*
 * Holds the fields of an account registration form and sends them to the backend when
 * CreateAccountCommand runs. The command first checks that both password entries match, then
 * builds a UserRegistrationRequest from the form and calls the account management backend with the
 * current session's token. Every outcome is reported through Message alone: the mismatch text, a
 * success line naming the account, the backend's failure message, or the text of an exception
 * thrown along the way. The overrides for application, login and session events do nothing.
 */
using System;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.ViewModels;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel {
	public class CreateAccountViewModel : ManagedViewModel<CreateAccountViewModel> {
		public CreateAccountViewModel(MainViewModel mainViewModel) {
			CreateAccountCommand = new UiCommand();
			CreateAccountCommand.OnExecution += CreateAccountCommand_OnExecution;
		}

		private string _desiredUserName;
		public string DesiredUserName {
			get { return _desiredUserName; }
			set { _desiredUserName = value; Notify("DesiredUserName"); }
		}

		private string _password;
		public string Password {
			get { return _password; }
			set { _password = value; Notify("Password"); }
		}

		private string _password2;
		public string Password2 {
			get { return _password2; }
			set { _password2 = value; Notify("Password2"); }
		}

		private string _name;
		public string Name {
			get { return _name; }
			set { _name = value; Notify("Name"); }
		}

		private string _surname;
		public string Surname {
			get { return _surname; }
			set { _surname = value; Notify("Surname"); }
		}

		private string _street;
		public string Street {
			get { return _street; }
			set { _street = value; Notify("Street"); }
		}

		private string _zip;
		public string Zip {
			get { return _zip; }
			set { _zip = value; Notify("Zip"); }
		}

		private string _city;
		public string City {
			get { return _city; }
			set { _city = value; Notify("City"); }
		}

		private string _email;
		public string Email {
			get { return _email; }
			set { _email = value; Notify("Email"); }
		}

		private string _cdKey;

		private string _telephone;
		public string Telephone {
			get { return _telephone; }
			set { _telephone = value; Notify("Telephone"); }
		}

		private string _title;
		public string Title {
			get { return _title; }
			set { _title = value; Notify("Title"); }
		}

		private string _country;
		public string Country {
			get { return _country; }
			set { _country = value; Notify("Country"); }
		}

		private string _message;
		public string Message {
			get { return _message; }
			set { _message = value; Notify("Message"); }
		}

		public UiCommand CreateAccountCommand { get; set; }

		private void CreateAccountCommand_OnExecution(object sender, uneX.Hurricane.Xaml.UiCommandEventArgs<object> e) {
			try {
				// Checked before anything is sent: a mismatch only sets Message and returns. Two
				// null entries compare equal and pass.
				if (Password != Password2) {
					Message = "Passwords are not matching!";
					return;
				}

				// Takes every form field except Password2, which serves only the check above.
				var request = new UserRegistrationRequest() {
					Name = Name,
					City = City, 
					Country = Country,
					DesiredUserName = DesiredUserName, 
					Email = Email,
					Password = Password, 
					Surname = Surname, 
					Street = Street,
					Title = Title, 
					Zip = Zip,
					Telephone = Telephone
				};

				// The result reports success through RequestSucceeded; on failure its
				// ExceptionMessage is placed after the account name, e.g. "Creation of account
				// 'abc' failed: " followed by that text.
				var result = NeocronBackend.AccountManagement.CreateAccount(Session.CurrentSession.Token, request);
				if (result.RequestSucceeded) {
					Message = string.Format("Account '{0}' successfully created!", DesiredUserName);
				} else {
					Message = string.Format("Creation of account '{0}' failed: {1}", DesiredUserName, result.ExceptionMessage);
				}
			} catch (Exception ex) {
				// Exception.ToString gives the type, message and stack trace, so the whole trace
				// lands in Message for the view to show.
				Message = ex.ToString();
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
