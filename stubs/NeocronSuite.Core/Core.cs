// Stand-in for the suite's core: the host's side of every view model, the sign-in, message
// routing, the services' base class and small helpers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Exceptions;
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Contracts.PluginEnums;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.CommunicationProvider;
using NeocronSuite.Core.EnvironmentManagement;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.SupportManagement;
using uneX.Hurricane.Extensions;

namespace NeocronSuite.Core
{
    /// <summary>
    /// What the host hands the suite's core: its UI dispatcher, its plug-ins and its status line.
    /// </summary>
    public static class SuiteHost
    {
        private static readonly List<INeocronSuitePlugin> Plugins = new List<INeocronSuitePlugin>();

        /// <summary>
        /// Null when no UI runs; work for the UI thread then runs at once.
        /// </summary>
        public static Dispatcher UiDispatcher { get; set; }

        public static event Action<string> MessagePopped;

        public static void RegisterPlugin(INeocronSuitePlugin plugin)
        {
            Plugins.Add(plugin);
        }

        public static void Popup(string message)
        {
            MessagePopped?.Invoke(message);
        }

        /// <summary>
        /// Hands the message to each registered plug-in that claims it.
        /// </summary>
        public static void SendMessage(INeocronSuitePluginMessage message)
        {
            foreach (var plugin in Plugins.Where(plugin => plugin.CanHandleMessage(message) != null).ToList())
            {
                plugin.HandlePluginMessage(message);
            }
        }
    }

    /// <summary>
    /// Gives each service the backend clients and the suite's log.
    /// </summary>
    public class NeocronSuiteService
    {
        protected AccountManagementClient AccountManagement => NeocronBackend.AccountManagement;
        protected SupportManagementClient SupportManagement => NeocronBackend.SupportManagement;
        protected EnvironmentManagementClient EnvironmentManagement => NeocronBackend.EnvironmentManagement;
        protected CharacterManagementClient CharacterManagement => NeocronBackend.CharacterManagement;
        protected CommunicationProviderClient CommunicationProvider => NeocronBackend.CommunicationProvider;

        protected void Log(string message, LogLevel level)
        {
            Trace.WriteLine($"{level}: {message}");
        }
    }

    public class BackendResult
    {
        public bool RequestSucceeded { get; set; }
        public string ExceptionMessage { get; set; }
    }
}

namespace NeocronSuite.Core.Messages
{
    /// <summary>
    /// Hands content, such as a character blob, to the plug-in that handles its type.
    /// </summary>
    public class HandleContentMessage : INeocronSuitePluginMessage
    {
        public INeocronSuitePlugin Source { get; set; }
        public Guid Identifier { get; set; }
        public PluginMessageTypeState State { get; set; }
        public PluginMessageType Type { get; set; }
        public PluginException Exception { get; set; }
        public object Context { get; set; }
        public string Name { get; set; }
        public byte[] Content { get; set; }
        public string ContentType { get; set; }
        public object Tag { get; set; }
    }
}

namespace NeocronSuite.Core.Helpers
{
    public static class ObjectHelpers
    {
        public static void CopyProperties(object source, object target)
        {
            source.CopyPropertiesTo(target);
        }
    }
}

namespace NeocronSuite.Core.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}

namespace NeocronSuite.Core.EventArgs
{
    using NeocronSuite.Core.SessionManagement;

    public class AppClosingEventArgs : System.EventArgs
    {
    }

    public class LoginHasChangedEventArgs : System.EventArgs
    {
        public SessionManager Session { get; set; }
    }

    public class SessionVerifiationEventArgs : System.EventArgs
    {
        public SessionManager Session { get; set; }
    }
}

namespace NeocronSuite.Core.SessionManagement
{
    using NeocronSuite.Core.EventArgs;
    using NeocronSuite.Core.ViewModels;

    public class SessionDetails
    {
        public string Token { get; set; }
        public bool IsGameMaster { get; set; }
    }

    /// <summary>
    /// The suite's sign-in state. Signing in or checking the session tells every live view model.
    /// </summary>
    public class SessionManager
    {
        public static SessionManager Current { get; } = new SessionManager();

        public SessionDetails CurrentSession { get; private set; }
        public bool RequestSucceeded { get; private set; }
        public bool IsLoggedIn => CurrentSession != null;
        public bool IsGameMaster => CurrentSession != null && CurrentSession.IsGameMaster;

        /// <summary>
        /// A wrong name or password leaves no session.
        /// </summary>
        public void Login(string name, string password)
        {
            CurrentSession = NeocronBackend.Store.Login(name, password);
            RequestSucceeded = IsLoggedIn;
            ManagedViewModel.Raise(vm => vm.LoginHasChanged(new LoginHasChangedEventArgs { Session = this }));
        }

        public void Verify()
        {
            RequestSucceeded = IsLoggedIn && NeocronBackend.Store.Tokens.Contains(CurrentSession.Token);
            ManagedViewModel.Raise(vm => vm.HasVerifiedSession(new SessionVerifiationEventArgs { Session = this }));
        }
    }
}

namespace NeocronSuite.Core.ViewModels
{
    using NeocronSuite.Core.EventArgs;
    using NeocronSuite.Core.SessionManagement;

    /// <summary>
    /// The host's side of every view model.
    /// </summary>
    public abstract class ManagedViewModel : INotifyPropertyChanged
    {
        private static readonly List<WeakReference<ManagedViewModel>> LiveViewModels = new List<WeakReference<ManagedViewModel>>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected ManagedViewModel()
        {
            lock (LiveViewModels)
            {
                LiveViewModels.Add(new WeakReference<ManagedViewModel>(this));
            }
        }

        public SessionManager Session => SessionManager.Current;

        internal static void Raise(Action<ManagedViewModel> handler)
        {
            List<ManagedViewModel> live;
            lock (LiveViewModels)
            {
                LiveViewModels.RemoveAll(reference => !reference.TryGetTarget(out _));
                live = LiveViewModels.Select(reference => reference.TryGetTarget(out var vm) ? vm : null).Where(vm => vm != null).ToList();
            }
            live.ForEach(handler);
        }

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void EnsureSession(Action<SessionDetails> callback)
        {
            if (Session.IsLoggedIn)
            {
                callback(Session.CurrentSession);
            }
        }

        /// <summary>
        /// Runs the action on a worker thread, then the follow-up. A failure goes to the host's
        /// status line.
        /// </summary>
        protected void DoBusyAction(Action action, Action then = null, string busyText = null, bool isBlocking = true)
        {
            if (busyText != null) PopupMessage(busyText);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    action();
                    then?.Invoke();
                }
                catch (Exception e)
                {
                    PopupMessage(e.Message);
                }
            });
        }

        protected void ExecuteInUiThread(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = SuiteHost.UiDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(priority, action);
        }

        protected void PopupMessage(string message)
        {
            SuiteHost.Popup(message);
        }

        protected void RequestAction(INeocronSuitePluginMessage message)
        {
            SuiteHost.SendMessage(message);
        }

        protected internal abstract void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs);
        protected internal abstract void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs);
        protected internal abstract void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent);
    }

    public abstract class ManagedViewModel<T> : ManagedViewModel
    {
    }
}
