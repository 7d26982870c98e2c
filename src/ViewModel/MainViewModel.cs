/*
 * Drives an account search screen: it queries accounts by a chosen field and server, lists them as
 * UserRecordViewModel rows, and passes selected rows on as account action requests. The three
 * search paths (plain search, tracking by IP, finding similar accounts) each clear UserRecords on
 * the calling thread, do their service work inside DoBusyAction and EnsureSession, and add rows
 * back through ExecuteInUiThread. The ban, warn, lift and details commands all go through
 * RequestAccountAction, which first rebuilds SelectedRecords from the rows. IsUnlocked follows
 * login and session-verification events and is true only for a succeeded request by a game master.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Core;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.Services;
using NeocronSuite.Contracts;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Dto.Links;
using uneX.Hurricane.Xaml;
using UiCommand = uneX.Hurricane.Xaml.UiCommand;


namespace NeocronSuite.Plugins.AccountManagement.ViewModel
{
	public class MainViewModel : ManagedViewModel<MainViewModel>
	{
		#region private fields

		private AccountManagementPlugin _accountManagementPlugin;
		private ObservableCollection<UserRecordViewModel> _userRecords;
		private bool _isUnlocked;
		private List<string> _searchModes;
		private string _searchTerm;
		private string _searchMode;
		private UserRecordViewModel _selectedUserRecord;
		private bool _isFetchingUserRecords;
		private ObservableCollection<UserRecordViewModel> _selectedRecords;
		private ObservableCollection<string> _servers;
		private string _server;

		#endregion

		#region private properties

		/// <summary>
		/// Created first in Initialize, because InitializeSearchModes may already call GetServers
		/// on it.
		/// </summary>
		private AccountManagementService AccountManagementService { get; set; }

		#endregion

		#region public properties

		public ObservableCollection<UserRecordViewModel> UserRecords
		{
			get { return _userRecords; }
			set { _userRecords = value;
			Notify("UserRecords");
			}
		}

		public bool IsFetchingUserRecords
		{
			get { return _isFetchingUserRecords; }
			set { _isFetchingUserRecords = value;
			Notify("IsFetchingUserRecords");
			}
		}

		public bool IsUnlocked
		{
			get { return _isUnlocked; }
			set { _isUnlocked = value;
				Notify("IsUnlocked");
			}
		}

		public List<string> SearchModes
		{
			get { return _searchModes; }
			set { _searchModes = value;
			Notify("SearchModes");
			}
		}

		public string SearchTerm
		{
			get { return _searchTerm; }
			set { _searchTerm = value;
			Notify("SearchTerm");
			}
		}

		public string SearchMode
		{
			get { return _searchMode; }
			set { _searchMode = value;
			Notify("SearchMode");
			}
		}

		public UserRecordViewModel SelectedUserRecord
		{
			get { return _selectedUserRecord; }
			set { _selectedUserRecord = value;
			Notify("SelectedUserRecord");
			}
		}

		public ObservableCollection<UserRecordViewModel> SelectedRecords
		{
			get { return _selectedRecords; }
			set { _selectedRecords = value;
			Notify("SelectedRecords");
			}
		}

		public string Server
		{
			get { return _server; }
			set { _server = value;
			Notify("Server");
			}
		}

		public ObservableCollection<string> Servers
		{
			get { return _servers; }
			set { _servers = value;
			Notify("Servers");
			}
		}

		#endregion

		#region commands

		public UiCommand SearchCommand { get; set; }
		public UiCommand BanCommand { get; set; }
		public UiCommand DetailsCommand { get; set; }
		public UiCommand WarnCommand { get; set; }
		public UiCommand LiftCommand { get; set; }
		public UiCommand TrackByIpCommand { get; set; }
		public UiCommand FindSimilarCommand { get; set; }

		#endregion

		#region ctor

		public MainViewModel(AccountManagementPlugin accountManagementPlugin)
		{
			this._accountManagementPlugin = accountManagementPlugin;

			Initialize();
		}

		#endregion

		#region private methods

		private void InitializeProperties()
		{
			UserRecords = new ObservableCollection<UserRecordViewModel>();
			IsUnlocked = false;
			SearchTerm = string.Empty;
		}

		/// <summary>
		/// The service must exist before InitializeSearchModes runs. SelectedRecords must exist
		/// before any action command runs, because GatherSelectedAccounts clears and fills it.
		/// </summary>
		private void Initialize()
		{
			InitializeServices();
			InitializeProperties();
			InitializeSearchModes();
			InitializeCommands();
			SelectedRecords = new ObservableCollection<UserRecordViewModel>();
		}

		private void InitializeSearchModes()
		{
			// The modes are the names of the SearchAccountBy values, and the first name becomes
			// the default; SearchMode is later passed as a string to GetAccountData.
			SearchModes = Enum.GetNames(typeof(SearchAccountBy)).ToList();
			SearchMode = SearchModes.FirstOrDefault();

			// Servers are loaded here only if a session is already logged in; otherwise Servers
			// and Server stay null until LoginHasChanged reports a login.
			if (Session != null && Session.IsLoggedIn)
			{
				Servers = new ObservableCollection<string>(AccountManagementService.GetServers(Session.CurrentSession));
				Server = Servers.FirstOrDefault();
			}
		}

		private void InitializeServices()
		{
			AccountManagementService = new AccountManagementService();
		}

		private void InitializeCommands()
		{
			SearchCommand = new UiCommand();
			SearchCommand.OnExecution += SearchCommand_OnExecution;

			DetailsCommand = new UiCommand();
			DetailsCommand.OnExecution += DetailsCommand_OnExecution;

			BanCommand = new UiCommand();
			BanCommand.OnExecution += BanCommand_OnExecution;

			WarnCommand = new UiCommand();
			WarnCommand.OnExecution += WarnCommand_OnExecution;

			LiftCommand = new UiCommand();
			LiftCommand.OnExecution += LiftCommand_OnExecution;

			FindSimilarCommand = new UiCommand();
			FindSimilarCommand.OnExecution += FindSimilarCommand_OnExecution;

			TrackByIpCommand = new UiCommand();
			TrackByIpCommand.OnExecution += TrackByIpCommand_OnExecution;
		}

		private void TrackByIpCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			// The selection is copied into a local before the background work starts, so a new
			// selection made while it runs does not change which account is traced.
			var selectedRecord = SelectedUserRecord;
			if (selectedRecord == null) return;

			UserRecords.Clear();
			DoBusyAction(() =>
			{
				EnsureSession((x) =>
				{
					var logs = AccountManagementService.GetUserLogs(Session.CurrentSession, selectedRecord.AccountId, false);
					if (!logs.Any())
					{
						PopupMessage("No connection logs found.");
						return;
					}

					// Only connection entries are used, and their Message text is used as an IP
					// address; Distinct keeps each address once so it is queried once.
					var ips = logs.Where(entry => entry.Type == Neocron.Pegasus.Data.Enums.UserLogEnums.Connection).Select(entry => entry.Message).Distinct().ToList();

					var allAccountDatas = new List<AccountData>();

					foreach (var ip in ips)
					{
						// Each address is searched against the last known IP on the server named
						// master, whatever Server is currently selected.
						var updatedAccountDatas = AccountManagementService.GetAccountData(this.Session.CurrentSession, ip,
							NeocronSuite.Core.AccountManagement.SearchAccountBy.LastKnownIp, "master");

						if (updatedAccountDatas.Any())
						{
							allAccountDatas.AddRange(updatedAccountDatas);
						}
					}

					// An account found through several addresses appears once per address, so
					// grouping by account id keeps the first entry of each. Example: addresses A
					// and B both return account 7, giving two entries for 7 before grouping and
					// one after.
					allAccountDatas = allAccountDatas
						.GroupBy(entry => entry.Account.Id)
						.Select(g => g.First())
						.ToList();

					if (!allAccountDatas.Any())
					{
						PopupMessage("No accounts found");
						return;
					}

					var distinctUserAccounts = allAccountDatas
						.GroupBy(y => y.Account.Id)
						.Select(a => a.First());

					foreach (var accountData in distinctUserAccounts)
					{
						// Rows are built inside the background work and only the Add is sent to
						// the UI thread, so the bound collection is changed only there.
						var userRecord = new UserRecordViewModel(this);
						userRecord.Update(accountData);

						ExecuteInUiThread(() => { UserRecords.Add(userRecord); });
					}
				});
			});
		}

		/// <summary>
		/// Uses the same address tracing as TrackByIpCommand_OnExecution, then keeps only accounts
		/// whose Password equals the selected record's Password.
		/// </summary>
		private void FindSimilarCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			var selectedRecord = SelectedUserRecord;
			if (selectedRecord == null) return;

			UserRecords.Clear();
			DoBusyAction(() =>
			{
				EnsureSession((x) =>
				{
					var logs = AccountManagementService.GetUserLogs(Session.CurrentSession, selectedRecord.AccountId, false);
					if (!logs.Any())
					{
						PopupMessage("No connection logs found.");
						return;
					}

					var ips = logs.Where(entry => entry.Type == Neocron.Pegasus.Data.Enums.UserLogEnums.Connection).Select(entry => entry.Message).Distinct().ToList();

					var allAccountDatas = new List<AccountData>();

					foreach (var ip in ips)
					{
						var updatedAccountDatas = AccountManagementService.GetAccountData(this.Session.CurrentSession, ip,
							NeocronSuite.Core.AccountManagement.SearchAccountBy.LastKnownIp, "master");

						if (updatedAccountDatas.Any())
						{
							allAccountDatas.AddRange(updatedAccountDatas);
						}
					}

					// Example: accounts 7 and 9 were found through address A, and only 9 has the
					// selected record's password, so only 9 is listed. If none match, the "No
					// accounts found" popup is shown.
					allAccountDatas = allAccountDatas
						.Where(entry => entry.Account.Password == selectedRecord.Password)
						.ToList();

					allAccountDatas = allAccountDatas
						.GroupBy(entry => entry.Account.Id)
						.Select(g => g.First())
						.ToList();

					if (!allAccountDatas.Any())
					{
						PopupMessage("No accounts found");
						return;
					}

					var distinctUserAccounts = allAccountDatas
						.GroupBy(y => y.Account.Id)
						.Select(a => a.First());

					foreach (var accountData in distinctUserAccounts)
					{
						var userRecord = new UserRecordViewModel(this);
						userRecord.Update(accountData);

						ExecuteInUiThread(() => { UserRecords.Add(userRecord); });
					}
				});
			});
		}

		private void SearchCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			UserRecords.Clear();
			DoBusyAction(() =>
			{
				EnsureSession((x) =>
				{
					// The term is encoded as UTF-8 bytes and those bytes are read back as
					// ISO-8859-1, so each non-ASCII character becomes two or more Latin-1
					// characters (for example "ä" becomes "Ã¤"), while ASCII terms pass through
					// unchanged.
					var encoding = Encoding.GetEncoding("ISO-8859-1");
					var utf8 = Encoding.UTF8;
					var getBytes = utf8.GetBytes(this.SearchTerm);
					var searchTerm = encoding.GetString(getBytes);
					// SearchMode and Server are the values chosen in the UI; Server is still null
					// if no login has loaded the server list.
					var accountData = AccountManagementService.GetAccountData(this.Session.CurrentSession, searchTerm, this.SearchMode,
						this.Server);

					if (!accountData.Any())
					{
						PopupMessage("No accounts found");
						return;
					}

					// Several entries can share one account id; only the first entry for each id
					// becomes a row.
					var distinctUserAccounts = accountData
						.GroupBy(y => y.Account.Id)
						.Select(a => a.First());

					foreach (var account in distinctUserAccounts)
					{
						var userRecord = new UserRecordViewModel(this);
						userRecord.Update(account);

						ExecuteInUiThread(() => { UserRecords.Add(userRecord); });
					}
				});
			});
		}

		private void WarnCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			RequestAccountAction(AccountActions.Warn);
		}

		private void DetailsCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			RequestAccountAction(AccountActions.Details);
		}

		private void BanCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			RequestAccountAction(AccountActions.Ban);
		}

		private void LiftCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			RequestAccountAction(AccountActions.Lift);
		}

		/// <summary>
		/// All four action commands build the same request and differ only in the action value.
		/// ToList copies SelectedRecords, so a later rebuild of SelectedRecords does not change a
		/// request already sent.
		/// </summary>
		private void RequestAccountAction(AccountActions action)
		{
			GatherSelectedAccounts();

			var msg = new AccountActionRequest
			{
				AccountAction = action,
				Source = _accountManagementPlugin,
				Accounts = SelectedRecords.ToList(),
			};

			RequestAction(msg);
		}

		/// <summary>
		/// Checked rows take precedence, and the highlighted row is used only when none are
		/// checked. Example: rows 1 and 3 checked and row 2 highlighted gives rows 1 and 3.
		/// </summary>
		private void GatherSelectedAccounts()
		{
			SelectedRecords.Clear();
			foreach (var userRecordViewModel in UserRecords.Where(userRecordViewModel => userRecordViewModel.IsSelected))
			{
				SelectedRecords.Add(userRecordViewModel);
			}
			if (SelectedRecords.Count == 0 && SelectedUserRecord != null)
			{
				// When nothing is checked and nothing is highlighted, the list stays empty.
				SelectedRecords.Add(SelectedUserRecord);
			}
		}

		#endregion

		protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
		{ }

		protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
		{
			// The server list is reloaded on each login, replacing any earlier list and resetting
			// Server to its first entry.
			if (loginHasChangedEventArgs.Session.IsLoggedIn)
			{
				Servers = new ObservableCollection<string>(AccountManagementService.GetServers(Session.CurrentSession));
				Server = Servers.FirstOrDefault();
			}

			// Both a succeeded request and game-master rights are needed; any other combination
			// locks the view again, including after a logout.
			if (loginHasChangedEventArgs.Session.RequestSucceeded && loginHasChangedEventArgs.Session.IsGameMaster)
			{
				IsUnlocked = true;
			}
			else
			{
				IsUnlocked = false;
			}
		}

		protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
		{
			// Uses the same unlock rule as LoginHasChanged, but does not reload the server list.
			if (sessionVerifiationEvent.Session.RequestSucceeded && sessionVerifiationEvent.Session.IsGameMaster)
			{
				IsUnlocked = true;
			}
			else
			{
				IsUnlocked = false;
			}
		}

		/// <summary>
		/// Returns the plugin passed to the constructor, the same object used as Source in every
		/// account action request.
		/// </summary>
		public INeocronSuitePlugin GetPlugin()
		{
			return _accountManagementPlugin;
		}
	}
}
