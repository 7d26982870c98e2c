/*
 * Loads one clan's name, short name and faction when the view model is built, by looking the clan
 * up by its id, and fills the member list on demand through LoadClanDetailsCommand. The
 * constructor stores the id before Initialize runs, because InitializeProperties reads _id to
 * decide whether to query at all; an id of 0 skips the lookup and leaves the text fields null.
 * Member starts as an empty collection and is refilled by GetCharacters, which makes the service
 * call on a pool thread and changes the collection only through ExecuteInUiThread.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Neocron.Pegasus.Data.Dto;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.Services;
using uneX.Hurricane.Xaml;
using UiCommand = uneX.Hurricane.Xaml.UiCommand;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel
{
	[DisplayName("Clan Record")]
	public class ClanRecordViewModel : ManagedViewModel<ClanRecordViewModel>
	{
		#region private fields

		private int _id;
		private string _name;
		private int _factionId;
		private string _shortName;
		private ObservableCollection<CharacterRecordViewModel> _member;

		#endregion

		#region public properties

		[Browsable(false)]
		public UiCommand LoadClanDetailsCommand { get; set; }

		private CharacterManagementService CharacterManagement { get; set; }

		public int Id
		{
			get { return _id; }
			set { _id = value;
			Notify("Id");
			}
		}

		public string Name
		{
			get { return _name; }
			set { _name = value;
			Notify("Name");
			}
		}

		public string ShortName
		{
			get { return _shortName; }
			set { _shortName = value;
			Notify("ShortName");
			}
		}

		public int FactionId
		{
			get { return _factionId; }
			set { _factionId = value;
			Notify("FactionId");
			}
		}

		public ObservableCollection<CharacterRecordViewModel> Member
		{
			get { return _member; }
			set { _member = value;
			Notify("Member");
			}
		}

		#endregion

		#region ctor

		public ClanRecordViewModel(int clanId)
		{
			// Assigned to the field rather than the Id property, so no change notification is
			// raised before Initialize; the clan lookup depends on this value being set first.
			this._id = clanId;

			Initialize();
		}

		#endregion

		#region private methods

		private void Initialize()
		{
			InitializeProperties();
			InitializeCommands();
		}

		private void InitializeProperties()
		{
			CharacterManagement = new CharacterManagementService();
			Member = new ObservableCollection<CharacterRecordViewModel>();

			if (_id != 0)
			{
				// The id is passed as a string, and only the first match is used; if no clan
				// matches, Name, ShortName and FactionId keep their defaults. The query runs on
				// the constructing thread, so construction waits for its result.
				var fetchedClan = CharacterManagement.GetClans(this.Session.CurrentSession, _id.ToString(), SearchClanBy.Id)
					.FirstOrDefault();
				if (fetchedClan != null)
				{
					this.Name = fetchedClan.Name;
					this.ShortName = fetchedClan.ShortName;
					this.FactionId = fetchedClan.FactionId;
				}
			}
		}

		private void InitializeCommands()
		{
			LoadClanDetailsCommand = new UiCommand();
			LoadClanDetailsCommand.OnExecution += LoadClanDetails_OnExecution;
		}

		private void LoadClanDetails_OnExecution(object sender, UiCommandEventArgs<object> e)
		{
			GetCharacters();
		}

		/// <summary>
		/// Member is cleared through the UI thread and filled later from a pool thread. The fill
		/// clears it again, so a second run before the first finishes adds no duplicate members.
		/// </summary>
		private void GetCharacters()
		{
			ExecuteInUiThread(() => { Member.Clear(); });
			ThreadPool.QueueUserWorkItem((_) =>
			{
				// This call runs on the pool thread, so a slow service does not hold up the UI
				// thread.
				var characters = CharacterManagement.GetCharacters(this.Session.CurrentSession, _id.ToString(), SearchCharacterBy.ClanId);
				// A null result leaves Member as emptied by the first step, so the view shows no
				// members.
				if (characters == null) return;

				ExecuteInUiThread(() =>
				{
					this.Member.Clear();
					foreach (var character in characters)
					{
						// Conversion and Add both run inside the UI-thread callback, so each
						// character becomes a new record view model there.
						var record = CharacterHelper.ConvertToCharacterRecord(character, false);
						this.Member.Add(record);
					}
				});
			});
		}

		#endregion

		#region overrides

		/// <summary>
		/// These hooks have empty bodies, so this view model ignores closing, login and
		/// session-verification events.
		/// </summary>
		protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
		{ }

		protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
		{ }

		protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
		{ }

		#endregion
	}
}
