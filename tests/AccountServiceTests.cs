/*
 * Runs the account service against the freshly seeded backend: searches by account name, character
 * name, id and last known address, then bans, lifts, warnings and user logs. Each change is
 * checked by reading the account or its logs back through the same service, so the asserts see
 * stored state. The fixed ids Alice = 2 and Bob = 3 and the seeded connection and comment logs
 * come from the base class. Failed writes are checked through RequestSucceeded and
 * ExceptionMessage rather than exceptions.
 */
using System;
using System.Linq;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.SessionManagement;
using NeocronSuite.Plugins.AccountManagement.Services;
using Xunit;

namespace NeocronSuite.Plugins.AccountManagement.Tests
{
    public class AccountServiceTests : SeededBackend
    {
        private readonly AccountManagementService _service = new AccountManagementService();

        [Fact]
        public void SearchByAccountName_OnServer_GivesCentralShapeOfAccountsPlayingThere()
        {
            // The lowercase "alice" still finds the seeded "Alice". Bob's only seeded character is
            // on master, so searching him on Pluto gives an empty list.
            var hit = Assert.Single(_service.GetAccountData(GameMaster, "alice", "AccountName", "Pluto"));

            Assert.Equal(Alice, hit.Account.Id);
            Assert.Equal("alice@example.org", hit.Details.Email);
            Assert.Equal(Alice, hit.AdditionalData.Id);
            Assert.Empty(_service.GetAccountData(GameMaster, "Bob", "AccountName", "Pluto"));
        }

        [Fact]
        public void SearchByCharacterNameIdAndLastKnownIp()
        {
            // "Aly" exists on both Pluto and Mars, but limiting the search to Pluto yields one
            // hit. Alice's newer connection log, a day after the older one, holds 203.0.113.9.
            Assert.Equal(Alice, Assert.Single(_service.GetAccountData(GameMaster, "Aly", SearchAccountBy.CharacterName, "Pluto")).Account.Id);
            Assert.Equal(Bob, Assert.Single(_service.GetAccountData(GameMaster, "3", SearchAccountBy.Id)).Account.Id);
            Assert.Equal(Alice, Assert.Single(_service.GetAccountData(GameMaster, "203.0.113.9", SearchAccountBy.LastKnownIp)).Account.Id);
            // Only the newest connection counts, so Alice's older address finds Bob alone.
            Assert.Equal(Bob, Assert.Single(_service.GetAccountData(GameMaster, "203.0.113.5", SearchAccountBy.LastKnownIp)).Account.Id);
        }

        [Fact]
        public void UnknownSearchModeThrows_AndAStaleTokenFindsNothing()
        {
            // The string overload takes the mode by name, and a name it does not know raises
            // ArgumentException instead of returning an empty list.
            Assert.Throws<ArgumentException>(() => _service.GetAccountData(GameMaster, "Alice", "Nickname"));

            // This token was never issued by a login. Searches with it give an empty list, while a
            // ban reports failure with a non-empty message.
            var stale = new SessionDetails { Token = "stale" };
            Assert.Empty(_service.GetAccountData(stale, "2", SearchAccountBy.Id));
            var ban = _service.BanAccount(stale, Alice, "spam", DateTime.Now.AddDays(1));
            Assert.False(ban.RequestSucceeded);
            Assert.NotEmpty(ban.ExceptionMessage);
        }

        [Fact]
        public void TemporaryBanThenLift()
        {
            // The stored BannedDate must equal this exact value, so the service keeps the given
            // time as it is.
            var until = DateTime.Now.AddDays(3);
            Assert.True(_service.BanAccount(GameMaster, Alice, "spam", until).RequestSucceeded);
            Assert.Equal(until, Details(Alice).BannedDate);
            Assert.Contains(_service.GetUserLogs(GameMaster, Alice), log => log.Type == UserLogEnums.TempBanned && log.Message == "spam");

            Assert.True(_service.LiftBanOnAccount(GameMaster, Alice, "appeal").RequestSucceeded);
            // Lifting moves the ban date into the past rather than clearing it.
            Assert.True(Details(Alice).BannedDate < DateTime.Now);
            Assert.Contains(_service.GetUserLogs(GameMaster, Alice), log => log.Type == UserLogEnums.Lifted && log.Message == "appeal");
        }

        [Fact]
        public void PermanentBanAndWarn()
        {
            Assert.True(_service.PermBanAccount(GameMaster, Bob, "cheating").RequestSucceeded);
            Assert.True(_service.WarnAccount(GameMaster, Alice, "language").RequestSucceeded);

            // A permanent ban is set as a date beyond 2030. Warning Alice leaves her BannedDate at
            // default(DateTime), the value of a never-banned seeded account.
            Assert.True(Details(Bob).BannedDate > new DateTime(2030, 1, 1));
            Assert.Contains(_service.GetUserLogs(GameMaster, Bob), log => log.Type == UserLogEnums.PermBanned && log.Message == "cheating");
            Assert.Equal(default(DateTime), Details(Alice).BannedDate);
            Assert.Contains(_service.GetUserLogs(GameMaster, Alice), log => log.Type == UserLogEnums.Warned && log.Message == "language");
        }

        [Fact]
        public void UserLogsLeaveOutConnectionsUnlessAsked()
        {
            // Alice has three seeded logs: two connections and one comment. The default call
            // returns only the comment, and passing false returns all three.
            Assert.Equal(UserLogEnums.Comment, Assert.Single(_service.GetUserLogs(GameMaster, Alice)).Type);
            Assert.Equal(3, _service.GetUserLogs(GameMaster, Alice, false).Count);
        }

        [Fact]
        public void AddUserLog_StoresAnInfoComment()
        {
            // Bob's only seeded log is a connection, so the single log returned afterwards is the
            // new one, stored with type Info.
            Assert.True(_service.AddUserLog(GameMaster, Bob, "called support").RequestSucceeded);

            var log = Assert.Single(_service.GetUserLogs(GameMaster, Bob));
            Assert.Equal(UserLogEnums.Info, log.Type);
            Assert.Equal("called support", log.Message);
        }

        [Fact]
        public void GetServers_KeepsRetailTestAndLegacy()
        {
            // The seeded "master" server, of type "central", is left out; the other three come
            // back in this order.
            Assert.Equal(new[] { "Mars", "Pluto", "Saturn" }, _service.GetServers(GameMaster));
        }

        /// <summary>
        /// Re-reads the account by id so the asserts check what the backend holds, not the values
        /// the test passed in.
        /// </summary>
        private Neocron.Pegasus.Data.Dto.Account Details(int accountId)
        {
            return _service.GetAccountData(GameMaster, accountId.ToString(), SearchAccountBy.Id).Single().Details;
        }
    }
}
