// The start: a small host that does the suite's part. It seeds the backend stand-in, signs in as a
// game master, loads the plug-in and shows its panes and ribbon buttons.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.ViewModels;
using NeocronSuite.Core;
using NeocronSuite.Core.CharacterEditor;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.SessionManagement;
using NeocronSuite.Plugins.AccountManagement;

namespace AccountManagement.Example
{
    public static class Program
    {
        /// <summary>
        /// WPF needs a single-threaded apartment thread for its windows and controls, and creating
        /// them on any other thread fails.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var host = new HostWindow();
            // This is set before the plug-in starts. Otherwise ExecuteInUiThread, which finds no
            // dispatcher, would run UI work at once on the calling thread instead of on this
            // window's thread.
            SuiteHost.UiDispatcher = host.Dispatcher;
            SuiteHost.MessagePopped += host.ShowMessage;
            // Seeding comes before the sign-in below, because Login only gives a session for a
            // name and password that are already in the store.
            Seed(NeocronBackend.Store);

            var plugin = new AccountManagementPlugin { CommunicationManager = host };
            // Both plug-ins are registered, so SuiteHost.SendMessage can route a message to
            // whichever one claims it; ".csi" content, for example, goes to the character editor.
            SuiteHost.RegisterPlugin(plugin);
            SuiteHost.RegisterPlugin(new CharacterEditorPlugin());
            // The "gm" account is seeded with a nonzero first GmFlags byte, so this sign-in gives
            // a game master's session.
            SessionManager.Current.Login("gm", "gm");
            plugin.Start();
            // Verify runs after Start, so each view model alive by then is among those that Raise
            // tells about the checked session.
            SessionManager.Current.Verify();
            // Run shows the window and blocks until it is closed.
            app.Run(host);
        }

        /// <summary>
        /// Each AddAccount takes the highest id plus one, so "gm" gets id 1, Alice gets 2 and Bob
        /// gets 3; the characters below rely on these ids through alice and bob.
        /// </summary>
        private static void Seed(BackendStore store)
        {
            store.AddAccount("gm", "gm", "gm@example.org", new byte[] { 1, 0, 0, 0 });
            var alice = store.AddAccount("Alice", "alice", "alice@example.org");
            var bob = store.AddAccount("Bob", "alice", "bob@example.org");
            store.AddServer("master", "central");
            store.AddServer("Mars", "retail");
            store.AddServer("Pluto", "test");
            store.AddClan("master", new Clan { Id = 1, Name = "Night Runners", ShortName = "NR", FactionId = 2 });
            store.AddCharacter("Mars", new ExtendedCharacter { Id = 1, AccountId = alice, Name = "Aly", Online = "1", Sector = "Plaza 1", CharSysInfo = new byte[16], LastConnectTime = DateTime.Now });
            // Bob owns this character and the next one, and both are in clan 1, but the clan is
            // only added on the master server, so a clan lookup by id finds it only there.
            store.AddCharacter("Pluto", new ExtendedCharacter { Id = 2, AccountId = bob, Name = "Bobby", Online = "0", Sector = "Outzone", CharSysInfo = new byte[16], ClanId = 1 });
            store.AddCharacter("master", new ExtendedCharacter { Id = 3, AccountId = bob, Name = "Nightrunner", Online = "0", Sector = "Neocron", CharSysInfo = new byte[16], ClanId = 1 });
            // Cheater logs are matched by name per server, so this entry turns up for the name
            // "Alice" on Mars only.
            store.AddCheater("Mars", new ExtendedCheater { Name = "Alice", Time = DateTime.Now.AddDays(-3) });
            // Alice and Bob each have one connection log from the same address, so a search by
            // last known address returns both accounts.
            store.AddUserLog(alice, UserLogEnums.Connection, "203.0.113.7:5000", DateTime.Now.AddDays(-1));
            store.AddUserLog(bob, UserLogEnums.Connection, "203.0.113.7:5000", DateTime.Now.AddHours(-5));
            // This is a warning rather than a connection log, so it leaves Alice's last known
            // address alone and stays in GetUserLogs results even when connection logs are
            // ignored.
            store.AddUserLog(alice, UserLogEnums.Warned, "Spamming the trade channel", DateTime.Now.AddDays(-2));
        }
    }

    /// <summary>
    /// The host's window: a row of ribbon buttons, the panes and a status line.
    /// </summary>
    public class HostWindow : Window, IHostCommunicationManager
    {
        /// <summary>
        /// GeneralTab hands out this row as the ribbon tab, and the ribbon buttons are inserted
        /// into it.
        /// </summary>
        private readonly StackPanel _ribbon = new StackPanel { Orientation = Orientation.Horizontal };
        /// <summary>
        /// Holds one GroupBox per pane, stacked in the order that CreateView is called.
        /// </summary>
        private readonly StackPanel _panes = new StackPanel();
        private readonly TextBlock _status = new TextBlock();

        public HostWindow()
        {
            Title = "Account management";
            var root = new DockPanel();
            DockPanel.SetDock(_ribbon, Dock.Top);
            DockPanel.SetDock(_status, Dock.Bottom);
            root.Children.Add(_ribbon);
            root.Children.Add(_status);
            // This is added last, so the DockPanel's default last-child fill gives the scrollable
            // panes the space between the ribbon at the top and the status line at the bottom.
            root.Children.Add(new ScrollViewer { Content = _panes });
            Content = root;
        }

        public void ShowMessage(string message)
        {
            // Popups can come from thread-pool workers, since DoBusyAction reports failures from
            // there, and the TextBlock may only be touched on its own thread. The text is
            // therefore queued to the window's dispatcher without waiting, and the latest message
            // stays shown.
            Dispatcher.BeginInvoke(new Action(() => _status.Text = message));
        }

        /// <summary>
        /// The pane is shown while its view model's IsVisible is true.
        /// </summary>
        public DockManagerPaneViewModel CreateView(string title, object content, ImageSource icon, string toolTip, bool isVisible)
        {
            // This host does not use the icon or the tool tip.
            var pane = new GroupBox { Header = title, Content = content };
            var paneViewModel = new DockManagerPaneViewModel();
            // Any property change re-reads IsVisible, whatever the property's name.
            paneViewModel.PropertyChanged += (sender, e) => pane.Visibility = paneViewModel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            // This is set after subscribing, so a pane created with isVisible false is already
            // collapsed; the setter raises PropertyChanged even when the value does not change.
            paneViewModel.IsVisible = isVisible;
            _panes.Children.Add(pane);
            return paneViewModel;
        }

        public object GeneralTab()
        {
            // The tab object is the ribbon row itself, and CreateRibbonButton casts it back to a
            // Panel, so any tab passed there must be a Panel.
            return _ribbon;
        }

        public void CreateRibbonButton(object tab, string text, ImageSource icon, Action<object> action, int position)
        {
            var button = new Button { Content = text, Margin = new Thickness(2) };
            // The action receives the clicked button as its argument.
            button.Click += (sender, e) => action(button);
            var row = (Panel)tab;
            // A position past the end appends the button: with two buttons, position 5 inserts it
            // at index 2. A negative position makes Insert throw.
            row.Children.Insert(Math.Min(position, row.Children.Count), button);
        }
    }
}
