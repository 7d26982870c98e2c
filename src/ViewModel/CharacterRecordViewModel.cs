/*
 * Wraps one character's data as a bindable view model in which each property with a backing field
 * raises a change notification through Notify when set. The ExtendedCharacter constructor copies
 * name, raw system info, id, last connect time, online state and sector from the character. The
 * parameterless constructor copies nothing and instead creates a CharacterManagementService for
 * the record. The three overrides for application closing, login change and session verification
 * do nothing.
 */
using System;
using System.ComponentModel;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using NeocronSuite.Plugins.AccountManagement.Services;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel {
	[DisplayName("Character Record")]
	public class CharacterRecordViewModel : ManagedViewModel<CharacterRecordViewModel> {
		public CharacterRecordViewModel() {
			Initialize();
		}

		/// <summary>
		/// Only copies values, so on this path CharacterManagement is never created and stays null.
		/// </summary>
		public CharacterRecordViewModel(ExtendedCharacter character) {
			Name = character.Name;
			CharSysInfo = character.CharSysInfo;
			Id = character.Id;
			LastConnectTime = character.LastConnectTime;
			// Only the exact string "1" counts as online; "0", null or any other text gives false.
			IsOnline = character.Online == "1";
			Sector = character.Sector;
		}

		private int _id;
		public int Id {
			get { return _id; }
			set { _id = value; Notify("Id"); }
		}

		private string _name;
		public string Name {
			get { return _name; }
			set { _name = value; Notify("Name"); }
		}

		private bool _isOnline;
		public bool IsOnline {
			get { return _isOnline; }
			set { _isOnline = value; Notify("IsOnline"); }
		}

		private string _world;

		private DateTime _lastConnectTime;
		public DateTime LastConnectTime {
			get { return _lastConnectTime; }
			set { _lastConnectTime = value; Notify("LastConnectTime"); }
		}

		private ClanRecordViewModel _clan;
		public ClanRecordViewModel Clan {
			get { return _clan; }
			set { _clan = value; Notify("Clan"); }
		}

		public string Sector { get; set; }

		private bool _isSelected;
		/// <summary>
		/// Browsable(false) keeps the selection flag and the raw byte array out of property grids
		/// built from this type.
		/// </summary>
		[Browsable(false)]
		public bool IsSelected {
			get { return _isSelected; }
			set { _isSelected = value; Notify("IsSelected"); }
		}

		[Browsable(false)]
		public byte[] CharSysInfo { get; set; }

		private CharacterManagementService CharacterManagement { get; set; }

		private void Initialize() {
			InitializeProperties();
		}

		private void InitializeProperties() {
			CharacterManagement = new CharacterManagementService();
		}

		protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs) {
		}

		protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs) {
		}

		protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent) {
		}
	}
}
