/*
 * Thin wrappers over the core support calls for banning, lifting and permanent bans. The
 * single-account forms build one-element lists and delegate to the bulk forms. It also gathers
 * cheat logs from a server plus "master".
 */
using System;
using System.Collections.Generic;
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Core;
using NeocronSuite.Core.SessionManagement;
using NeocronSuite.Core.SupportManagement;
using Neocron.Pegasus.Data.Dto;

namespace NeocronSuite.Plugins.AccountManagement.Services
{
    class SupportService:NeocronSuiteService
    {
        public BasicResult BanAccounts(SessionDetails currentsession, List<int> accountids, string reason, DateTime bandate)
        {
            return SupportManagement.BanAccounts(currentsession.Token, accountids, reason, bandate);
        }

        public BasicResult LiftAccounts(SessionDetails currentsession, List<int> accountids, string reason)
        {
            return SupportManagement.LiftAccounts(currentsession.Token, accountids, reason);
        }

        public BasicResult PermBanAccounts(SessionDetails currentsession, List<int> accountIds, string reason)
        {
            return SupportManagement.PermBanAccounts(currentsession.Token, accountIds, reason);
        }

        public BasicResult BanAccount(SessionDetails currentsession, int accountId, string reason, DateTime bandate)
        {
            // Every singular method delegates to its bulk form, so changing the bulk call changes
            // both.
            return BanAccounts(currentsession, new List<int>() { accountId }, reason, bandate);
        }

        public BasicResult PermBanAccount(SessionDetails currentsession, int accountId, string reason)
        {
            return PermBanAccounts(currentsession, new List<int>() { accountId }, reason);
        }

        public BasicResult LiftAccount(SessionDetails currentsession, int accountid, string reason)
        {
            return LiftAccounts(currentsession, new List<int>() { accountid }, reason);
        }

        /// <summary>
        /// Merges the cheat logs for the name on the given server with those on "master". A null
        /// Cheaters on either side counts as empty. If the given server is "master", it is queried
        /// once. Any exception returns null instead of a partial list.
        /// </summary>
        public IEnumerable<ExtendedCheater> GetCheatLogs(SessionDetails session, string accountName, string server)
        {
            try
            {
                // When Cheaters is not null, the AddRange below appends to that returned list
                // object itself.
                var cheaters = SupportManagement.GetCheaterLogs(session.Token, SearchCheaterBy.Name, accountName, server).Cheaters??new List<ExtendedCheater>();

                //also query the master server
                if (!string.Equals(server, "master", StringComparison.OrdinalIgnoreCase))
                    cheaters.AddRange(SupportManagement.GetCheaterLogs(session.Token, SearchCheaterBy.Name, accountName, "master").Cheaters??new List<ExtendedCheater>());

                return cheaters;
            }
            catch (Exception e)
            {
                // This logs the full exception text, stack included, not just the message.
                Log(e.ToString(), LogLevel.Error);
                return null;
            }
        }
    }
}
