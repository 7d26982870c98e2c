/*
 * Message that asks this plugin to act on accounts. HandlePluginMessage in AccountManagementPlugin
 * switches on AccountAction, and it passes Accounts on only for the Details action.
 */
using System;
using System.Collections.Generic;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Exceptions;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Contracts.PluginEnums;
using NeocronSuite.Plugins.AccountManagement.ViewModel;

namespace NeocronSuite.Plugins.AccountManagement
{
    class AccountActionRequest : INeocronSuitePluginMessage
    {
        public INeocronSuitePlugin Source { get; set; }
        public Guid Identifier { get; set; }
        public PluginMessageTypeState State { get; set; }
        public PluginMessageType Type { get; set; }
        public PluginException Exception { get; set; }
        public object Context { get; set; }
        public AccountActions AccountAction { get; set; }
        public List<int> AccountIds { get; set; }
        public List<UserRecordViewModel> Accounts { get; set; }

        public AccountActionRequest()
        {
            // Accounts starts as an empty list, so a Details request with no accounts added opens
            // no window.
            Type = PluginMessageType.AppearanceRequest;
            Accounts = new List<UserRecordViewModel>();
        }
    }
}
