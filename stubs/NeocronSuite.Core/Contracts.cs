// Stand-in for the suite's plug-in contracts: the plug-in base, the host's communication
// manager, plug-in messages and their enums.
using System;
using System.ComponentModel;
using System.Windows.Media;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Contracts.ViewModels;

namespace NeocronSuite.Contracts
{
    public interface INeocronSuitePlugin
    {
        void HandlePluginMessage(INeocronSuitePluginMessage pluginMessage);
        CanHandleRequestResult CanHandleMessage(INeocronSuitePluginMessage pluginMessage);
    }

    public abstract class NeocronSuitePluginBase : INeocronSuitePlugin
    {
        public abstract string Name { get; }
        public abstract string DisplayName { get; }
        public abstract Version Version { get; }
        public abstract ImageSource Icon { get; }
        public abstract IHostCommunicationManager CommunicationManager { get; set; }
        public abstract bool SupressStandardUiCreation { get; set; }
        public abstract void Start();
        public abstract void Stop();
        public abstract void Show();
        public abstract void Hide();
        public abstract void SaveNow();
        public abstract void HandlePluginMessage(INeocronSuitePluginMessage pluginMessage);
        public abstract CanHandleRequestResult CanHandleMessage(INeocronSuitePluginMessage pluginMessage);
    }

    /// <summary>
    /// The host's side of the plug-in's UI: panes and ribbon buttons.
    /// </summary>
    public interface IHostCommunicationManager
    {
        DockManagerPaneViewModel CreateView(string title, object content, ImageSource icon, string toolTip, bool isVisible);
        object GeneralTab();
        void CreateRibbonButton(object tab, string text, ImageSource icon, Action<object> action, int position);
    }

    /// <summary>
    /// A non-null result tells the host that the plug-in takes the message.
    /// </summary>
    public class CanHandleRequestResult
    {
    }
}

namespace NeocronSuite.Contracts.Exceptions
{
    public class PluginException : Exception
    {
    }
}

namespace NeocronSuite.Contracts.Logging
{
    public enum LogLevel
    {
        Error
    }
}

namespace NeocronSuite.Contracts.PluginEnums
{
    public enum PluginMessageType
    {
        AppearanceRequest,
        HandleContentMessage
    }

    public enum PluginMessageTypeState
    {
        MessageAccepted = 1
    }
}

namespace NeocronSuite.Contracts.Messages
{
    using NeocronSuite.Contracts.Exceptions;
    using NeocronSuite.Contracts.PluginEnums;

    public interface INeocronSuitePluginMessage
    {
        INeocronSuitePlugin Source { get; set; }
        Guid Identifier { get; set; }
        PluginMessageTypeState State { get; set; }
        PluginMessageType Type { get; set; }
        PluginException Exception { get; set; }
        object Context { get; set; }
    }
}

namespace NeocronSuite.Contracts.ViewModels
{
    /// <summary>
    /// A pane that the host created; the host shows it while IsVisible is true.
    /// </summary>
    public class DockManagerPaneViewModel : INotifyPropertyChanged
    {
        private bool _isVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }
    }
}
