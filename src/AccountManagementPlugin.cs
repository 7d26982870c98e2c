/*
 * Plugin entry point that builds the account overview pane and the create-account pane, each with
 * a ribbon toggle, and then routes incoming messages. Start must run before any
 * AccountActionRequest arrives, because the ban, lift and warn dialogs read the selection from the
 * MainViewModel that Start creates. That same instance is shared with the create-account view
 * model. Details requests open one pane for each account in the message. Content messages of type
 * ".csi" are passed to the UserRecordViewModel held in their Context.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using uneX.Hurricane.Xaml;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Core.Messages;
using NeocronSuite.Plugins.AccountManagement.View;
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using NeocronSuite.Plugins.AccountManagement.Windows;

namespace NeocronSuite.Plugins.AccountManagement
{
    public class AccountManagementPlugin : NeocronSuitePluginBase
    {
        /// <summary>
        /// Created in Start. The overview pane, the create-account view model and the three dialog
        /// openers all use this one instance.
        /// </summary>
        private MainViewModel _mainViewModel;
        public override string Name { get; }
        public override string DisplayName { get; }
        public override Version Version { get; }
        public override ImageSource Icon { get; }
        public override IHostCommunicationManager CommunicationManager { get; set; }
        public override bool SupressStandardUiCreation { get; set; }

        private Contracts.ViewModels.DockManagerPaneViewModel _paneViewModel;
        private Contracts.ViewModels.DockManagerPaneViewModel _createAccountPaneViewModel;

        public AccountManagementPlugin()
        {
            Name = "AccountManagement Plugin";
            DisplayName = "Neocron Account Management";
            Version = this.GetType().Assembly.GetName().Version;
            Icon = ImageSourceHelper.GetResourceImage("/Assets/Icons/account_40.png");

            // Set so the host skips its standard UI for this plugin. Start creates the panes and
            // ribbon buttons itself.
            this.SupressStandardUiCreation = true;
        }

        public override void Start()
        {
            _mainViewModel = new MainViewModel(this);
            
            var uc = new AccountManagementOverView { DataContext = _mainViewModel };
            _paneViewModel = CommunicationManager.CreateView("Account Information", uc, this.Icon, "", false);
            
            //Ribbon menu entry
            var generalTab = CommunicationManager.GeneralTab();
            // Each ribbon click flips the pane's visibility, so one button both shows and hides
            // it.
            CommunicationManager.CreateRibbonButton(generalTab, "Neocron AccountManagement", ImageSourceHelper.GetResourceImage("/Assets/Icons/account.png"), x => { _paneViewModel.IsVisible = !_paneViewModel.IsVisible; }, 0);

            //create account menu
            var cac = new CreateAccountView { DataContext = new CreateAccountViewModel( _mainViewModel) };
            _createAccountPaneViewModel = CommunicationManager.CreateView("Create Account", cac, ImageSourceHelper.GetResourceImage("/Assets/Icons/createaccount.png"), "", false);
            CommunicationManager.CreateRibbonButton(generalTab, "Create Neocron Account", Icon, x => { _createAccountPaneViewModel.IsVisible = !_createAccountPaneViewModel.IsVisible; }, 0);

        }
        public override void Stop()
        {
        }

        public override void Show()
        {
        }

        public override void Hide()
        {

        }

        public override void HandlePluginMessage(INeocronSuitePluginMessage pluginMessage)
        {
            // This is an exact type match, so a subclass of AccountActionRequest is not handled
            // here.
            if (pluginMessage.GetType() == typeof (AccountActionRequest))
            {
                var msg = pluginMessage as AccountActionRequest;
                if (msg != null)
                {
                    // Ban, Lift and Warn act on the overview's current selection and ignore
                    // msg.Accounts. Only Details uses the accounts carried in the message, and any
                    // other action value does nothing.
                    switch (msg.AccountAction)
                    {
                        case AccountActions.Ban:
                            OpenBanWindow();
                            break;
                        case AccountActions.Lift:
                            OpenLiftWindow();
                            break;
                        case AccountActions.Warn:
                            OpenWarnWindow();
                            break;
                        case AccountActions.Details:
                            OpenDetailsWindow(msg.Accounts);
                            break;
                    }
                }
            }

            if (pluginMessage.GetType() == typeof (HandleContentMessage))
            {
                var msg = pluginMessage as HandleContentMessage;
                // Only ".csi" content is handled, and only when Context holds a
                // UserRecordViewModel. Anything else is dropped without notice.
                if (msg?.ContentType == ".csi")
                {
                    (msg?.Context as UserRecordViewModel)?.HandleCharacterUpdateMessage(msg);
                }
            }
        }

        public override CanHandleRequestResult CanHandleMessage(INeocronSuitePluginMessage pluginMessage)
        {
            // Only AccountActionRequest gets a result. Every other message type gets null.
            if (pluginMessage.GetType() == typeof (AccountActionRequest))
            {
                return new CanHandleRequestResult();
            }
            return null;
        }

        private void OpenDetailsWindow(IEnumerable<UserRecordViewModel> messageAccounts)
        {
            // For each account, LoadAdditionalData runs before the view is built. Then a separate
            // pane titled with the account name is created and made visible.
            foreach (var userRecordViewModel in messageAccounts)
            {
                userRecordViewModel.LoadAdditionalData();
                var dockWindowViewModel = CommunicationManager.CreateView("Account Details - " + userRecordViewModel.AccountName, new AccountView {DataContext = userRecordViewModel}, null, "", false);
                dockWindowViewModel.IsVisible = true;
            }
        }

        private void OpenWarnWindow()
        {
            // ShowDialog blocks until the dialog closes. The view model's Accounts refers to the
            // same collection object as the overview's SelectedRecords.
            var window = new WarnWindow();
            window.DataContext = new WarnViewModel
            {
                Accounts = _mainViewModel.SelectedRecords
            };
            window.ShowDialog();
        }

        private void OpenLiftWindow()
        {
            // Same pattern as OpenWarnWindow, using a LiftViewModel.
            var window = new LiftWindow();
            window.DataContext = new LiftViewModel
            {
                Accounts = _mainViewModel.SelectedRecords
            };
            window.ShowDialog();
        }

        private void OpenBanWindow()
        {
            // Same pattern again, using a BanViewModel, whose ban command works through each
            // selected account.
            var window = new BanWindow();
            window.DataContext = new BanViewModel()
            {
                Accounts = _mainViewModel.SelectedRecords
            };
            window.ShowDialog();
        }

        public override void SaveNow()
        {
        }
    }
}
