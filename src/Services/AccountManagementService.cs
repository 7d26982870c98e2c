/*
 * Wraps the core account, support and environment calls for this plugin. Every call passes the
 * session token. Search, log and server reads turn failed requests into empty lists or null
 * instead of error results. Writes and ban actions return the core BasicResult unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Core;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.EnvironmentManagement;
using NeocronSuite.Core.Helpers;
using NeocronSuite.Core.SessionManagement;
using NeocronSuite.Core.SupportManagement;
using Neocron.Pegasus.Data;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Dto.Links;
using Neocron.Pegasus.Data.Enums;

namespace NeocronSuite.Plugins.AccountManagement.Services
{
    public class AccountManagementService : NeocronSuiteService
    {
        public List<AccountData> GetAccountData(SessionDetails currentSession, string searchTerm, string searchMode, string server = "master")
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException when searchMode names
            // no SearchAccountBy value.
            return GetAccountData(currentSession, searchTerm, (SearchAccountBy)Enum.Parse(typeof(SearchAccountBy), searchMode), server);
        }

        public List<AccountData> GetAccountData(SessionDetails currentSession, string searchTerm, SearchAccountBy searchMode, string server = "master")
        {
            // Name searches first hit the given game server. Each hit is then looked up again by
            // Id through account management to get the full account data.
            if (searchMode == SearchAccountBy.AccountName || searchMode == SearchAccountBy.CharacterName)
            {
                var accounts = AccountManagement.GetGameServerAccountsBy(currentSession.Token, searchMode, searchTerm, server);
                if (!accounts.RequestSucceeded)
                {
                    // A failed game-server query gives an empty list, not null.
                    return new List<AccountData>();
                }

                var returnList = new List<AccountData>();
                foreach (var accountData in accounts.Accounts)
                {
                    // This issues one request per account found. A failed lookup is skipped
                    // silently, so the result can be shorter than the hit list.
                    var res = AccountManagement.GetAccountsBy(currentSession.Token, SearchAccountBy.Id,
                        accountData.Account.Id.ToString());
                    if (res.RequestSucceeded)
                    {
                        returnList.AddRange(res.Accounts);
                    }
                }

                return returnList;
            }

            // Other search modes go straight to account management, and the server argument is not
            // used.
            var result = AccountManagement.GetAccountsBy(currentSession.Token, searchMode, searchTerm);
            return result.RequestSucceeded ? result.Accounts : new List<AccountData>();
        }

        public NeocronSuite.Core.AccountManagement.BasicResult SetAccounts(SessionDetails currentSession, List<AccountData> accountlist)
        {
            return AccountManagement.SetAccounts(currentSession.Token, accountlist);
        }

        public List<UserLog> GetUserLogs(SessionDetails currentSession, int accountId, bool ignoreConnectionLogs = true)
        {
            try
            {
                var result = AccountManagement.GetUserLogs(currentSession.Token, SearchAccountBy.Id, accountId.ToString(), ignoreConnectionLogs);
                // A failed request gives an empty list, while an exception gives null after
                // logging. Callers must handle both.
                return !result.RequestSucceeded ? new List<UserLog>() : result.Logs.ToList();
            }
            catch (Exception e)
            {
                Log(e.Message, LogLevel.Error);
                return null;
            }
        }

        public NeocronSuite.Core.SupportManagement.BasicResult BanAccount(SessionDetails currentSession, int accountId, string reason, DateTime bandate)
        {
            // The single-account actions wrap the id in a one-element list for the bulk support
            // calls.
            return SupportManagement.BanAccounts(currentSession.Token, new List<int>() { accountId },
                reason,
                bandate);
        }

        public NeocronSuite.Core.SupportManagement.BasicResult LiftBanOnAccount(SessionDetails currentSession, int accountId, string reason)
        {
            return SupportManagement.LiftAccounts(currentSession.Token, new List<int>() { accountId },
                reason);
        }

        public NeocronSuite.Core.SupportManagement.BasicResult PermBanAccount(SessionDetails currentSession, int accountId, string reason)
        {
            return SupportManagement.PermBanAccounts(currentSession.Token, new List<int>() { accountId }, reason);
        }

        public NeocronSuite.Core.SupportManagement.BasicResult WarnAccount(SessionDetails currentSession, int accountid, string reason)
        {
            return SupportManagement.WarnAccounts(currentSession.Token, new List<int>() { accountid },
                reason);
        }

        public List<string> GetServers(SessionDetails currentSession)
        {
            var result = EnvironmentManagement.GetInfrastructure(currentSession.Token);
            if (!result.RequestSucceeded)
            {
                // A failed infrastructure request returns null. A successful one with no matching
                // servers returns an empty list.
                return null;
            }

            // The categories are compared after lower-casing, so "Retail" or "TEST" match while,
            // for example, "dev" is dropped. Only the names are returned.
            return result.ServerConfigurations.Where(server => server.Category.ToLower() == "retail" ||
                                                               server.Category.ToLower() == "test" ||
                                                               server.Category.ToLower() == "legacy")
                                              .Select(server => server.Name).ToList();
        }

        public NeocronSuite.Core.AccountManagement.BasicResult AddUserLog(SessionDetails currentSession,int accountId, string message)
        {
            // Each entry gets a fresh GUID as identifier, the local time, Info type and a fixed
            // context string.
            return AccountManagement.AddUserLog(currentSession.Token,
                new UserLog()
                {
                    Identifier = Guid.NewGuid().ToString(),
                    Message = message,
                    TimeStamp = DateTime.Now,
                    Context = "NEOCRON SUITE",
                    User = accountId,
                    Type = UserLogEnums.Info
                });
        }
    }

}
