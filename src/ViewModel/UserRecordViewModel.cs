/*
 * Backs the edit view of a single game account. The account's fields are exposed as notifying
 * properties, and commands drive editing, saving, moderation (warn, temporary ban, permanent ban,
 * lift), comments and transfer of character blobs. Update fetches AccountData and lets
 * ConvertToUserRecord fill this object. LoadAdditionalData fetches user logs, characters and cheat
 * logs on thread-pool threads and adds the results to the observable collections on the UI thread.
 * UpdateIndicator derives the status text and colour from BannedDate and the ordered user log
 * history, and it runs again whenever the account or the user logs are refreshed; saving writes
 * the account back through AccountHelper and writes characters only when CharacterWasEdited is
 * set.
 */
using Microsoft.VisualBasic;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Dto.Links;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Core;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.Messages;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.SupportManagement;
using NeocronSuite.Core.ViewModels;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.Services;
using NeocronSuite.Plugins.AccountManagement.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using uneX.Hurricane.Extensions;
using uneX.Hurricane.Xaml;
using uneX.Hurricane.Xaml.Assets.Styles;
using WF = System.Windows.Forms;
using BasicResult = NeocronSuite.Core.SupportManagement.BasicResult;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel
{
    /// <summary>
    /// A property grid that honours BrowsableAttribute shows this object under the display name
    /// below and leaves out every member marked Browsable(false), so only the remaining public
    /// properties appear there.
    /// </summary>
    [DisplayName("User Record")]
    public class UserRecordViewModel : ManagedViewModel<UserRecordViewModel>
    {
        /// <summary>
        /// Parent view model. It supplies the initial Server and the plugin used as the source of
        /// character edit messages, and it is handed to ConvertToUserRecord on every Update.
        /// </summary>
        private readonly MainViewModel _mainViewModel;

        /// <summary>
        /// Backing fields for the notifying properties. The code here writes each of them only
        /// through its property setter, so Notify fires on every change.
        /// </summary>
        private string _name;
        private string _surname;
        private string _street;
        private string _streetNumber;
        private string _zip;
        private string _city;
        private string _email;
        private string _cdKey;
        private string _telephone;
        private string _title;
        private string _country;
        /// <summary>
        /// Forum member id. OpenForumCommand treats zero as meaning no linked forum account.
        /// </summary>
        private int _forum;
        private ObservableCollection<UserLog> _userLogs;
        private ObservableCollection<ExtendedCharacter> _characters;
        private bool _editMode;
        private bool _isBanned;
        private bool _isSelected;
        private byte[] _gmFlags;
        private string _commentMessage;
        /// <summary>
        /// Compared against DateTime.Now in UpdateIndicator, where a value in the future marks a
        /// running ban.
        /// </summary>
        private DateTime _bannedDate;
        private DateTime _lastCreateTime;
        private DateTime _expireDate;
        private DateTime _startDate;
        private DateTime _lastConnectTime;
        private sbyte _paymentplan;
        private int _gamepoints;
        private string _online;
        private string _recoveryToken;
        private CharacterRecordViewModel _selectedCharacterRecord;
        private ObservableCollection<UserLog> _connectionLogs;
        private string _server;
        private SolidColorBrush _indicatorColor;
        private string _indicatorText;
        private int _totalLifts;
        private int _totalBans;
        private int _totalTempBans;
        private int _totalWarns;
        private ObservableCollection<ExtendedCheater> _cheatLogs;
        private int _hasAcceptedGdpr;
        private string _securityQuestion;
        private string _securityAnswer;
        private int _hasAcceptedAgeCheck;
        private int _hasAcceptedMailing;

        /// <summary>
        /// Each moderation command prompts for a reason on the UI thread and then calls the
        /// matching public action method with it.
        /// </summary>
        [Browsable(false)]
        public UiCommand LiftCommand { get; set; }

        [Browsable(false)]
        public UiCommand WarnCommand { get; set; }

        [Browsable(false)]
        public UiCommand TempBanCommand { get; set; }

        [Browsable(false)]
        public UiCommand BanCommand { get; set; }

        [Browsable(false)]
        public UiCommand SaveCommand { get; set; }

        [Browsable(false)]
        public UiCommand ReloadCommand { get; set; }

        [Browsable(false)]
        public UiCommand EditCommand { get; set; }

        [Browsable(false)]
        public UiCommand CancelEditCommand { get; set; }

        [Browsable(false)]
        public UiCommand LoadUserlogsCommand { get; set; }

        [Browsable(false)]
        public UiCommand LoadCharactersCommand { get; set; }

        [Browsable(false)]
        public UiCommand AddCommentCommand { get; set; }

        [Browsable(false)]
        public UiCommand OpenForumCommand { get; set; }

        [Browsable(false)]
        public GenericUiCommand<ExtendedCharacter> EditCharacterCommand { get; set; }

        [Browsable(false)]
        public GenericUiCommand<ExtendedCharacter> DownloadCharacterCommand { get; set; }

        [Browsable(false)]
        public GenericUiCommand<ExtendedCharacter> RestoreCharacterRevisionCommand { get; set; }

        [Browsable(false)]
        public GenericUiCommand<ExtendedCharacter> UploadCharacterCommand { get; set; }

        /// <summary>
        /// The service clients are created once per view model in InitializeProperties and are
        /// reused by every command and loader.
        /// </summary>
        private SupportService SupportService { get; set; }
        private AccountManagementService AccountManagement { get; set; }
        private CharacterManagementService CharacterManagement { get; set; }

        /// <summary>
        /// Each notifying property stores the value and passes its own name to Notify as a string,
        /// so renaming a property means updating that string too.
        /// </summary>
        public string CommentMessage
        {
            get { return _commentMessage; }
            set { _commentMessage = value; Notify("CommentMessage"); }
        }

        public byte[] GmFlags
        {
            get { return _gmFlags; }
            set { _gmFlags = value; Notify("GmFlags"); }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; Notify("IsSelected"); }
        }

        /// <summary>
        /// AccountId, Password, AccountName, CustomerId and DetailId are plain auto-properties that
        /// raise no change notification of their own.
        /// </summary>
        public int AccountId { get; set; }

        [Browsable(false)]
        public string Password { get; set; }

        public string AccountName { get; set; }

        public SolidColorBrush IndicatorColor
        {
            get { return _indicatorColor; }
            set { _indicatorColor = value; Notify("IndicatorColor"); }
        }

        public string IndicatorText
        {
            get { return _indicatorText; }
            set { _indicatorText = value; Notify("IndicatorText"); }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; Notify("Email"); }
        }

        public string CdKey
        {
            get { return _cdKey; }
            set { _cdKey = value; Notify("CdKey"); }
        }
        public int HasAcceptedGdpr
        {
            get { return _hasAcceptedGdpr; }
            set { _hasAcceptedGdpr = value; Notify("HasAcceptedGdpr"); }
        }

        public int HasAcceptedAgeCheck
        {
            get { return _hasAcceptedAgeCheck; }
            set { _hasAcceptedAgeCheck = value; Notify("HasAcceptedAgeCheck"); }
        }

        public int HasAcceptedMailing
        {
            get { return _hasAcceptedMailing; }
            set { _hasAcceptedMailing = value; Notify("HasAcceptedMailing"); }
        }
        public string SecurityQuestion
        {
            get { return _securityQuestion; }
            set { _securityQuestion = value; Notify("SecurityQuestion"); }
        }
        public string SecurityAnswer
        {
            get { return _securityAnswer; }
            set { _securityAnswer = value; Notify("SecurityAnswer"); }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; Notify("StartDate"); }
        }

        public DateTime ExpireDate
        {
            get { return _expireDate; }
            set { _expireDate = value; Notify("ExpireDate"); }
        }

        public DateTime BannedDate
        {
            get { return _bannedDate; }
            set { _bannedDate = value; Notify("BannedDate"); }
        }

        public DateTime LastCreateTime
        {
            get { return _lastCreateTime; }
            set { _lastCreateTime = value; Notify("LastCreateTime"); }
        }

        public DateTime LastConnectTime
        {
            get { return _lastConnectTime; }
            set { _lastConnectTime = value; Notify("LastConnectTime"); }
        }

        public sbyte Paymentplan
        {
            get { return _paymentplan; }
            set { _paymentplan = value; Notify("Paymentplan"); }
        }

        public int Gamepoints
        {
            get { return _gamepoints; }
            set { _gamepoints = value; Notify("Gamepoints"); }
        }

        public int Forum
        {
            get { return _forum; }
            set { _forum = value; Notify("Forum"); }
        }

        public string Online
        {
            get { return _online; }
            set { _online = value; Notify("Online"); }
        }

        public string RecoveryToken
        {
            get { return _recoveryToken; }
            set { _recoveryToken = value; Notify("RecoveryToken"); }
        }

        public ObservableCollection<UserLog> UserLogs
        {
            get { return _userLogs; }
            set { _userLogs = value; Notify("UserLogs"); }
        }

        public ObservableCollection<ExtendedCheater> CheatLogs
        {
            get { return _cheatLogs; }
            set { _cheatLogs = value; Notify("CheatLogs"); }
        }
        public ObservableCollection<UserLog> ConnectionLogs
        {
            get { return _connectionLogs; }
            set { _connectionLogs = value; Notify("ConnectionLogs"); }
        }

        public ObservableCollection<ExtendedCharacter> Characters
        {
            get { return _characters; }
            set { _characters = value; Notify("Characters"); }
        }

        public CharacterRecordViewModel SelectedCharacterRecord
        {
            get { return _selectedCharacterRecord; }
            set { _selectedCharacterRecord = value; Notify("SelectedCharacterRecord"); }
        }

        /// <summary>
        /// EditCommand and CancelEditCommand toggle this flag, and Persist resets it. Cancelling
        /// only leaves edit mode and does not restore values changed while editing.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
            set { _editMode = value; Notify("EditMode"); }
        }

        public bool IsBanned
        {
            get { return _isBanned; }
            set { _isBanned = value; Notify("IsBanned"); }
        }

        public int CustomerId { get; set; }

        public int DetailId { get; set; }

        /// <summary>
        /// Server is copied from the parent once, before Initialize, so commands and loads start
        /// against the parent's server as it was when this record was built.
        /// </summary>
        public UserRecordViewModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
            Server = mainViewModel.Server;
            Initialize();
        }

        private void Initialize()
        {
            InitializeProperties();
            InitializeCommands();
        }

        /// <summary>
        /// Every collection is created up front, so the Clear and Add calls in the loaders and the
        /// counting in UpdateIndicator never start from a null list. The record starts outside edit
        /// mode.
        /// </summary>
        private void InitializeProperties()
        {
            SupportService = new SupportService();
            AccountManagement = new AccountManagementService();
            CharacterManagement = new CharacterManagementService();
            UserLogs = new ObservableCollection<UserLog>();
            Characters = new ObservableCollection<ExtendedCharacter>();
            EditMode = false;
            ConnectionLogs = new ObservableCollection<UserLog>();
            CheatLogs = new ObservableCollection<ExtendedCheater>();
        }

        /// <summary>
        /// Every command is created here and its OnExecution handler attached. The GenericUiCommand
        /// variants deliver an ExtendedCharacter to their handlers as e.Parameter.
        /// </summary>
        private void InitializeCommands()
        {
            EditCommand = new UiCommand();
            EditCommand.OnExecution += EditCommand_OnExecution;

            CancelEditCommand = new UiCommand();
            CancelEditCommand.OnExecution += CancelEditCommand_OnExecution;

            SaveCommand = new UiCommand();
            SaveCommand.OnExecution += SaveCommand_OnExecution;

            LoadUserlogsCommand = new UiCommand();
            LoadUserlogsCommand.OnExecution += LoadUserlogsCommand_OnExecution;

            AddCommentCommand = new UiCommand();
            AddCommentCommand.OnExecution += AddComment_OnExecution;

            LoadCharactersCommand = new UiCommand();
            LoadCharactersCommand.OnExecution += LoadCharactersCommand_OnExecution;

            OpenForumCommand = new UiCommand();
            OpenForumCommand.OnExecution += OpenForumCommand_OnExecution;

            EditCharacterCommand = new GenericUiCommand<ExtendedCharacter>();
            EditCharacterCommand.OnExecution += EditCharacterCommand_OnExecution;

            DownloadCharacterCommand = new GenericUiCommand<ExtendedCharacter>();
            DownloadCharacterCommand.OnExecution += DownloadCharacterCommand_OnExecution;

            RestoreCharacterRevisionCommand = new GenericUiCommand<ExtendedCharacter>();
            RestoreCharacterRevisionCommand.OnExecution += RestoreCharacterRevisionCommand_OnExecution;

            UploadCharacterCommand = new GenericUiCommand<ExtendedCharacter>();
            UploadCharacterCommand.OnExecution += UploadCharacterCommand_OnExecution;

            ReloadCommand = new UiCommand();
            ReloadCommand.OnExecution += ReloadCommand_OnExecution;

            BanCommand = new UiCommand();
            BanCommand.OnExecution += BanCommand_OnExecution;

            TempBanCommand = new UiCommand();
            TempBanCommand.OnExecution += TempBanCommand_OnExecution;

            WarnCommand = new UiCommand();
            WarnCommand.OnExecution += WarnCommand_OnExecution;

            LiftCommand = new UiCommand();
            LiftCommand.OnExecution += LiftCommand_OnExecution;
        }

        private void RestoreCharacterRevisionCommand_OnExecution(object sender, UiCommandEventArgs<ExtendedCharacter> e)
        {
            if (Session?.CurrentSession == null)
                return;
            var revisions = NeocronSuite.Core.Services.NeocronBackend.SupportManagement.GetCharacterRevisions(Session.CurrentSession.Token, e.Parameter.Id, Server);
            if (revisions.RequestSucceeded == false)
            {
                MessageBox.Show("No revisions found - " + revisions.ExceptionMessage);
                return;
            }
            MessageBox.Show($"{revisions.Revisions.Count} revision(s) found. (This isn't implemented yet)");
        }

        /// <summary>
        /// The prompt and the Lift call run in one UI-thread callback, so the service call inside
        /// Lift also runs on the UI thread.
        /// </summary>
        private void LiftCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            ExecuteInUiThread(() =>
            {
                // Interaction.InputBox returns an empty string when the dialog is cancelled, so a
                // cancel and a blank reason both skip the action.
                var reason = Interaction.InputBox("Please enter the REASON for that action\nWARNING! THIS WILL BE SENT AS E-MAIL TO THE CUSTOMER!", "Reason");
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    Lift(reason);
                }
            });
        }

        private void WarnCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            ExecuteInUiThread(() =>
            {
                var reason = Interaction.InputBox("Please enter the REASON for that action\nWARNING! THIS WILL BE SENT AS E-MAIL TO THE CUSTOMER!", "Reason");
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    Warn(reason);
                }
            });
        }

        private void TempBanCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            ExecuteInUiThread(() =>
            {
                var reason = Interaction.InputBox("Please enter the REASON for that action\nWARNING! THIS WILL BE SENT AS E-MAIL TO THE CUSTOMER!", "Reason");
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    // The temporary ban always ends four days after the moment the reason is
                    // confirmed. For example, confirming at 10:00 passes an end time of 10:00 four
                    // days later as bandate.
                    TempBan(reason, DateTime.Now.AddDays(4));
                }
            });
        }

        private void BanCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            ExecuteInUiThread(() =>
            {
                var reason = Interaction.InputBox("Please enter the REASON for that action\nWARNING! THIS WILL BE SENT AS E-MAIL TO THE CUSTOMER!", "Reason");
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    PermBan(reason);
                }
            });
        }

        private void ReloadCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            LoadAdditionalData();
        }

        /// <summary>
        /// The upload only replaces CharSysInfo in memory. It reaches the server when the record is
        /// saved, and Persist writes characters only if CharacterWasEdited is set, as it is here.
        /// </summary>
        private void UploadCharacterCommand_OnExecution(object sender, UiCommandEventArgs<ExtendedCharacter> e)
        {
            // Only an explicit Yes continues. The default button is No, so pressing Enter aborts
            // the upload.
            if (MessageBox.Show("You are about to upload character data to this server\n\nThis could damage the character!\n ARE YOU REALLY SURE?", "Uploading character data",
              MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;
            ExecuteInUiThread(() =>
            {
                var fileDialog = new WF.OpenFileDialog
                {
                    Filter = "Neocron Character Blob files (*.csi)|*.csi",
                    FilterIndex = 1,
                    RestoreDirectory = true
                };
                if (fileDialog.ShowDialog() != WF.DialogResult.OK)
                    return;
                var csi = File.ReadAllBytes(fileDialog.FileName);
                e.Parameter.CharSysInfo = csi;
                CharacterWasEdited = true;
            });
        }

        private void DownloadCharacterCommand_OnExecution(object sender, UiCommandEventArgs<ExtendedCharacter> e)
        {
            ExecuteInUiThread(() =>
            {
                // The suggested file name joins character name and server: a character Runner on
                // server Alpha gives Runner_Alpha.csi. The blob is written unchanged, and only if
                // the dialog is confirmed.
                var fileDialog = new WF.SaveFileDialog
                {
                    Filter = "Neocron Character Blob files (*.csi)|*.csi",
                    FilterIndex = 1,
                    RestoreDirectory = true,
                    FileName = e.Parameter.Name + "_" + Server + ".csi"
                };
                if (fileDialog.ShowDialog() == WF.DialogResult.OK)
                {
                    File.WriteAllBytes(fileDialog.FileName, e.Parameter.CharSysInfo);
                }

            });
        }

        /// <summary>
        /// The flag is set before the blob goes out for editing, so the next Persist writes the
        /// characters even if no edited content comes back.
        /// </summary>
        private void EditCharacterCommand_OnExecution(object sender, UiCommandEventArgs<ExtendedCharacter> e)
        {
            CharacterWasEdited = true;
            // Tag carries the character and Context carries this view model, so the handler of the
            // message can tell which record and character it belongs to. A null character name
            // becomes an empty string.
            var contentMessage = new HandleContentMessage
            {
                Name = e.Parameter.Name ?? "",
                Content = e.Parameter.CharSysInfo,
                ContentType = ".csi",
                Source = _mainViewModel.GetPlugin(),
                Type = Contracts.PluginEnums.PluginMessageType.HandleContentMessage,
                Tag = e.Parameter,
                Context = this
            };
            RequestAction(contentMessage);
        }

        private void OpenForumCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            try
            {
                // A forum id of zero means there is no linked member, so nothing is opened.
                if (Forum == 0)
                    return;
                Process.Start("https://forum.game.example/member.php?" + Forum);
            }
            catch (Exception)
            {
            }
        }

        private void AddComment_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            // The user logs are reloaded once the comment is added, and the comment box is emptied
            // only after the add call returns.
            DoBusyAction(() =>
            {
                EnsureSession(x =>
                {
                    AccountManagement.AddUserLog(Session.CurrentSession, AccountId, CommentMessage);
                    GetUserlogs();
                    CommentMessage = string.Empty;
                });
            }, null, "Adding Userlog to " + AccountName + " ...");
        }

        /// <summary>
        /// Applies returned blob content to every character whose name matches, ignoring case under
        /// the current culture. The message is marked accepted only if at least one character
        /// matched; otherwise its State stays as it came in. CharacterWasEdited is not set here, so
        /// the change reaches the server only if an earlier edit or upload already set that flag.
        /// </summary>
        public void HandleCharacterUpdateMessage(HandleContentMessage contentMessage)
        {
            foreach (var ch in Characters)
            {
                if (string.Equals(ch.Name, contentMessage.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    ch.CharSysInfo = contentMessage.Content;
                    contentMessage.State = Contracts.PluginEnums.PluginMessageTypeState.MessageAccepted;
                }
            }
        }

        private void LoadUserlogsCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            GetUserlogs();
        }

        private void LoadCharactersCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            GetCharacters();
        }

        private void SaveCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            Persist();
        }

        private void CancelEditCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            EditMode = false;
        }

        private void EditCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            EditMode = true;
        }

        /// <summary>
        /// The account is always saved. Characters are written only if an edit was started through
        /// EditCharacterCommand or a character was uploaded, and the flag is cleared only after that
        /// write.
        /// </summary>
        private void Persist()
        {
            DoBusyAction(() =>
            {
                EnsureSession(x =>
                {
                    // The account is written from the current property values as a one-element
                    // list in a single call.
                    var accounts = new List<AccountData> { AccountHelper.ConvertToAccountData(this) };
                    AccountManagement.SetAccounts(Session.CurrentSession, accounts);
                    if (CharacterWasEdited)
                    {
                        // The whole Characters collection is passed, so every loaded character of
                        // this account is written, not only the one that was edited.
                        CharacterManagement.PersistCharacters(Session.CurrentSession, Characters, Server);
                        CharacterWasEdited = false;
                    }
                    // GetUserlogs only clears the lists and queues the fetch, so the busy action
                    // can end before the new log entries arrive.
                    GetUserlogs();
                });
            }, null, "Save changes for " + AccountName + " ...");
            // EditMode is reset as soon as DoBusyAction returns; the outcome of the save is not
            // checked here.
            EditMode = false;
        }

        /// <summary>
        /// The edit and upload commands set this flag, and Persist clears it only after writing the
        /// characters. While it is false, Persist leaves the characters on the server untouched.
        /// </summary>
        public bool CharacterWasEdited { get; set; }

        public string Server
        {
            get { return _server; }
            set { _server = value; Notify("Server"); }
        }

        /// <summary>
        /// Clears both lists on the UI thread, fetches on a thread-pool thread, then refills the
        /// lists on the UI thread with the newest entry first. Connection entries go to
        /// ConnectionLogs as ConnectionLogViewModel copies, and every other type goes to UserLogs.
        /// A null result leaves both lists empty and the indicator unchanged.
        /// </summary>
        private void GetUserlogs()
        {
            ExecuteInUiThread(() =>
            {
                UserLogs.Clear();
                ConnectionLogs.Clear();
            });
            ThreadPool.QueueUserWorkItem(delegate
            {
                var logs = AccountManagement.GetUserLogs(Session.CurrentSession, AccountId, false);
                if (logs == null)
                    return;
                var sortlogs = logs.OrderByDescending(log => log.TimeStamp).ToList();
                ExecuteInUiThread(() =>
                {
                    foreach (var log in sortlogs)
                    {
                        if (log.Type == UserLogEnums.Connection)
                            ConnectionLogs.Add(log.CopyPropertiesTo<ConnectionLogViewModel>());
                        else
                            UserLogs.Add(log);
                    }
                    // The indicator is recomputed only after UserLogs has been refilled, because
                    // its state and its counters come from those entries.
                    UpdateIndicator();
                });
            });
        }

        /// <summary>
        /// SupportService merges the cheat logs of the current server with those of the "master"
        /// server. They are then sorted newest first by Time. A null result leaves the list empty.
        /// </summary>
        private void GetCheatlogs()
        {
            ExecuteInUiThread(() => CheatLogs.Clear());
            ThreadPool.QueueUserWorkItem(delegate
            {
                var cheats = SupportService.GetCheatLogs(Session.CurrentSession, AccountName, Server);
                if (cheats == null)
                    return;
                var sortedcheats = cheats.OrderByDescending(log => log.Time).ToList();
                ExecuteInUiThread(() =>
                {
                    foreach (var cheat in sortedcheats)
                    {
                        CheatLogs.Add(cheat);
                    }
                    // UpdateIndicator reads only UserLogs and BannedDate, so the cheat entries
                    // just added do not change its result.
                    UpdateIndicator();
                });
            });
        }

        /// <summary>
        /// Loads characters by account id on the current Server and adds them in the order the
        /// service returns them. The list stays empty if the service returns null.
        /// </summary>
        private void GetCharacters()
        {
            ExecuteInUiThread(() => Characters.Clear());
            ThreadPool.QueueUserWorkItem(delegate
            {
                var characters = CharacterManagement.GetCharacters(Session.CurrentSession, AccountId.ToString(), SearchCharacterBy.AccountId, Server);
                if (characters == null)
                    return;
                ExecuteInUiThread(() =>
                {
                    foreach (var ch in characters)
                    {
                        Characters.Add(ch);
                    }
                });
            });
        }

        /// <summary>
        /// Lift, PermBan, TempBan and Warn share one flow. Each calls the service inside
        /// EnsureSession, sets IsBanned and BannedDate from the result, reloads the account with
        /// Update, shows a popup and reloads the user logs, all synchronously on the calling
        /// thread.
        /// </summary>
        public BasicResult Lift(string reason)
        {
            BasicResult result = new BasicResult();
            EnsureSession(x =>
            {
                result = AccountManagement.LiftBanOnAccount(Session.CurrentSession, AccountId, reason);
            });

            IsBanned = !result.RequestSucceeded;
            // BannedDate is moved to the current time, so the DateTime.Now comparisons in
            // UpdateIndicator no longer see a running ban.
            BannedDate = DateTime.Now;
            // Update reloads the account data by id and then recomputes the indicator.
            Update();
            PopupMessage(
                result.RequestSucceeded
                    ? "Ban of account '" + AccountName + "' lifted."
                    : "Failed to lift the ban of account '" + AccountName + "'.");
            GetUserlogs();
            return result;
        }

        public BasicResult PermBan(string reason)
        {
            BasicResult result = null;
            EnsureSession(x =>
            {
                result = AccountManagement.PermBanAccount(Session.CurrentSession, AccountId, reason);
            });

            // IsBanned follows the service result; BannedDate is not changed by a permanent ban
            // here.
            IsBanned = result.RequestSucceeded;
            Update();
            PopupMessage(result.RequestSucceeded
                    ? "Account '" + AccountName + "' banned permanently."
                    : "Failed to ban account '" + AccountName + "' permanently.");
            GetUserlogs();
            return result;
        }

        public BasicResult TempBan(string reason, DateTime bandate)
        {
            BasicResult result = null;
            EnsureSession(x =>
            {
                result = AccountManagement.BanAccount(Session.CurrentSession, AccountId, reason, bandate);
            });

            IsBanned = result.RequestSucceeded;
            // BannedDate takes the requested end, which UpdateIndicator turns into the remaining
            // time. With the four-day ban it reads 3 day(s) 23 hour(s) right after the call.
            BannedDate = bandate;
            Update();
            PopupMessage(
                result.RequestSucceeded
                    ? "Temporary ban of account '" + AccountName + "' applied."
                    : "Failed to apply the temporary ban of account '" + AccountName + "'.");
            GetUserlogs();
            return result;
        }

        public BasicResult Warn(string reason)
        {
            BasicResult result = null;
            EnsureSession(x =>
            {
                result = AccountManagement.WarnAccount(Session.CurrentSession, AccountId, reason);
            });

            // A warning changes neither IsBanned nor BannedDate; the warn level shown comes from
            // the reloaded user logs.
            Update();
            PopupMessage(
                result.RequestSucceeded
                    ? "Warn-information for account '" + AccountName + "' stored."
                    : "Failed to store the warn-information of account '" + AccountName + "'.");
            GetUserlogs();
            return result;
        }

        /// <summary>
        /// Looks the account up by id on the server named master rather than on Server, formatting
        /// the id with the invariant culture. Only the first match is applied, and a null or empty
        /// result leaves the record as it is.
        /// </summary>
        public void Update()
        {
            var acc = AccountManagement.GetAccountData(Session.CurrentSession, AccountId.ToString(CultureInfo.InvariantCulture),
                  SearchAccountBy.Id, "master");
            if (acc != null && acc.Any())
            {
                Update(acc.FirstOrDefault());
            }
        }

        /// <summary>
        /// ConvertToUserRecord copies the AccountData into this view model, and the indicator is
        /// then recomputed from the new BannedDate and the current UserLogs.
        /// </summary>
        public void Update(AccountData accountData)
        {
            accountData.ConvertToUserRecord(this, _mainViewModel);
            UpdateIndicator();
        }

        /// <summary>
        /// Derives the status text and colour from BannedDate and the user log history. Any
        /// exception resets the indicator to the neutral background with no text.
        /// </summary>
        private void UpdateIndicator()
        {
            try
            {
                if (BannedDate > new DateTime(2030, 1, 1))
                {
                    IndicatorText = "Permanently banned";
                    IndicatorColor = AccountStateColors.PermanentBan;
                }

                if (BannedDate > DateTime.Now)
                {
                    var banTimeRemain = BannedDate - DateTime.Now;
                    IndicatorText = $"Temporary banned until {BannedDate.ToString(CultureInfo.InvariantCulture)} ({banTimeRemain.Days} day(s) {banTimeRemain.Hours} hour(s)";
                    IndicatorColor = AccountStateColors.TemporaryBan;
                }

                // With no user logs, the indicator is cleared to neutral and the four counters
                // keep their previous values.
                if (UserLogs == null || !UserLogs.Any())
                {
                    IndicatorColor = CiColors.ContainerBackground;
                    IndicatorText = string.Empty;
                    return;
                }

                // The totals count every entry of each type over the whole history, including
                // entries before a lift. For the logs Warned, Lifted, Warned, TotalWarns is 2,
                // while the warn level computed below ends at 1.
                TotalWarns = UserLogs.Count(x => x.Type == UserLogEnums.Warned);
                TotalTempBans = UserLogs.Count(x => x.Type == UserLogEnums.TempBanned);
                TotalBans = UserLogs.Count(x => x.Type == UserLogEnums.PermBanned);
                TotalLifts = UserLogs.Count(x => x.Type == UserLogEnums.Lifted);

                // The logs are replayed oldest first from the neutral Comment state, and the
                // comparisons rely on the numeric order of UserLogEnums.
                var accountState = UserLogEnums.Comment;
                var warnLvl = 0;
                foreach (var log in UserLogs.OrderBy(x => x.TimeStamp).ToArray())
                {
                    if (log.Type == UserLogEnums.Warned)
                    {
                        warnLvl++;
                        if (accountState < UserLogEnums.Warned)
                            accountState = UserLogEnums.Warned;
                    }
                    // A temp-ban entry counts only while BannedDate lies in the future, and it
                    // then replaces a permanent-ban state as well as any lower state.
                    if (log.Type == UserLogEnums.TempBanned && BannedDate > DateTime.Now)
                    {
                        if (accountState < UserLogEnums.TempBanned || accountState == UserLogEnums.PermBanned)
                            accountState = UserLogEnums.TempBanned;
                    }
                    if (log.Type == UserLogEnums.PermBanned && accountState < UserLogEnums.PermBanned)
                    {
                        accountState = UserLogEnums.PermBanned;
                    }
                    // A lift resets both the state and the warn level, so only entries after the
                    // latest lift matter. For example, Warned, PermBanned, Lifted, Warned ends as
                    // Warned with level 1.
                    if (log.Type == UserLogEnums.Lifted)
                    {
                        accountState = UserLogEnums.Comment;
                        warnLvl = 0;
                    }
                }
                switch (accountState)
                {
                    case UserLogEnums.PermBanned:
                        IndicatorText = "Permanently banned";
                        IndicatorColor = AccountStateColors.PermanentBan;
                        break;
                    case UserLogEnums.TempBanned:
                        IndicatorColor = AccountStateColors.TemporaryBan;
                        // The remaining time shows whole days plus leftover hours, so a span of 1
                        // day 5 hours 40 minutes reads 1 day(s) 5 hour(s).
                        var banTimeRemain = BannedDate - DateTime.Now;
                        IndicatorText = $"Temporary banned until {BannedDate.ToString(CultureInfo.InvariantCulture)} ({banTimeRemain.Days} day(s) {banTimeRemain.Hours} hour(s)";
                        break;
                    case UserLogEnums.Warned:
                        // Three or more warnings since the last lift add the advice to consider a
                        // temporary ban; two warnings show level 2 without it.
                        IndicatorText = warnLvl >= 3
                            ? $"Account has warn level: {warnLvl} - Consider to apply a temporary ban on next incident report"
                            : $"Account has warn level: {warnLvl}";
                        IndicatorColor = AccountStateColors.Warning;
                        break;
                    default:
                        IndicatorColor = CiColors.ContainerBackground;
                        IndicatorText = string.Empty;
                        break;
                }
            }
            catch (Exception)
            {
                IndicatorColor = CiColors.ContainerBackground;
                IndicatorText = string.Empty;
            }
        }

        /// <summary>
        /// Only UpdateIndicator sets the four counters, computing them from UserLogs.
        /// </summary>
        public int TotalLifts
        {
            get { return _totalLifts; }
            set { _totalLifts = value; Notify("TotalLifts"); }
        }

        public int TotalBans
        {
            get { return _totalBans; }
            set { _totalBans = value; Notify("TotalBans"); }
        }

        public int TotalTempBans
        {
            get { return _totalTempBans; }
            set { _totalTempBans = value; Notify("TotalTempBans"); }
        }

        public int TotalWarns
        {
            get { return _totalWarns; }
            set { _totalWarns = value; Notify("TotalWarns"); }
        }

        /// <summary>
        /// The base class's hooks for application closing, login change and session verification do
        /// nothing in this view model.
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

        /// <summary>
        /// Starts three independent background loads whose completion order is not fixed;
        /// ReloadCommand also comes through here. The user log load and the cheat log load each
        /// recompute the indicator when they finish.
        /// </summary>
        public void LoadAdditionalData()
        {
            GetUserlogs();
            GetCharacters();
            GetCheatlogs();
        }
    }
}
