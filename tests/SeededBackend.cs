/*
 * Resets the shared NeocronBackend and seeds it in the constructor, which xUnit runs for every
 * test instance: three accounts, four servers, characters, a clan, cheat entries and user logs. It
 * then signs in the game master. The backend and session manager are shared statics, so parallel
 * test runs are turned off for the whole assembly. WaitFor lets tests wait on view models that
 * finish their work in the background.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.SessionManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NeocronSuite.Plugins.AccountManagement.Tests
{
    /// <summary>
    /// Each test starts with a freshly seeded backend and a game master signed in.
    /// </summary>
    public abstract class SeededBackend
    {
        /// <summary>
        /// Alice and Bob are the second and third accounts added below. Tests rely on these ids and
        /// on 4 being the next one taken.
        /// </summary>
        protected const int Alice = 2, Bob = 3;
        protected static readonly DateTime LongAgo = new DateTime(2020, 1, 1);

        protected SeededBackend()
        {
            NeocronBackend.Reset();
            var store = NeocronBackend.Store;
            store.AddAccount("gm", "secret", gmFlags: new byte[] { 0, 4, 0, 0 });
            store.AddAccount("Alice", "pw-a", "alice@example.org");
            store.AddAccount("Bob", "pw-b", "bob@example.org");
            // "master" is the only server of type "central". Tests use it as the source of clan
            // data and of the master cheat log.
            store.AddServer("master", "central");
            store.AddServer("Mars", "Retail");
            store.AddServer("Pluto", "test");
            store.AddServer("Saturn", "legacy");
            // The same character is seeded on Pluto and Mars with CharSysInfo {1}, so a write to
            // one server can be checked against the other.
            store.AddCharacter("Pluto", new ExtendedCharacter { Id = 10, AccountId = Alice, Name = "Aly", CharSysInfo = new byte[] { 1 } });
            store.AddCharacter("Mars", new ExtendedCharacter { Id = 11, AccountId = Alice, Name = "Aly", CharSysInfo = new byte[] { 1 } });
            store.AddCharacter("master", new ExtendedCharacter { Id = 12, AccountId = Bob, Name = "Bobby", ClanId = 5, Online = "1" });
            store.AddClan("master", new Clan { Id = 5, Name = "Night Runners", ShortName = "NR", FactionId = 2 });
            store.AddCheater("Pluto", new ExtendedCheater { Name = "Alice", Time = LongAgo });
            store.AddCheater("master", new ExtendedCheater { Name = "Alice", Time = LongAgo.AddDays(1) });
            // Alice's older connection includes a port, and Bob's newest is the same address
            // without one. Alice's newest is a day later at another address, so a
            // last-known-address search tells them apart.
            store.AddUserLog(Alice, UserLogEnums.Connection, "203.0.113.5:4000", LongAgo);
            store.AddUserLog(Alice, UserLogEnums.Connection, "203.0.113.9", LongAgo.AddDays(1));
            store.AddUserLog(Bob, UserLogEnums.Connection, "203.0.113.5", LongAgo.AddDays(1));
            store.AddUserLog(Alice, UserLogEnums.Comment, "said hello", LongAgo);
            // Signing in comes after the reset and seeding, so GameMaster is a session on the
            // fresh store.
            SessionManager.Current.Login("gm", "secret");
        }

        /// <summary>
        /// Read anew on every access, so a test that signs in again gets the new session.
        /// </summary>
        protected static SessionDetails GameMaster => SessionManager.Current.CurrentSession;

        /// <summary>
        /// Checks the condition every 10 ms and fails the test once 10 seconds have passed.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }
    }
}
