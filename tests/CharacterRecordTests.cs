/*
 * Tests how a Character becomes a CharacterRecordViewModel and how a ClanRecordViewModel fills
 * itself. The clan's name comes straight from its constructor. Its members load through a command
 * that finishes later, so the test polls with WaitFor.
 */
using System;
using Neocron.Pegasus.Data.Dto;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using Xunit;

namespace NeocronSuite.Plugins.AccountManagement.Tests
{
    public class CharacterRecordTests : SeededBackend
    {
        [Fact]
        public void CharacterHelper_MapsOnlineAndLeavesClanAloneWhenAsked()
        {
            var existing = new CharacterRecordViewModel();
            var character = new Character { Id = 7, Name = "Runner", Online = "2", ClanId = 3, LastConnectTime = new DateTime(2026, 1, 2) };

            // Passing false leaves Clan null even though ClanId is 3, and the existing view model
            // is filled and returned as the same instance. Online "2" reads as online, and "0"
            // does not.
            var record = CharacterHelper.ConvertToCharacterRecord(character, false, existing);

            Assert.Same(existing, record);
            Assert.True(record.IsOnline);
            Assert.Null(record.Clan);
            Assert.Equal("Runner", record.Name);
            Assert.False(CharacterHelper.ConvertToCharacterRecord(new Character { Online = "0" }, false).IsOnline);
        }

        [Fact]
        public void ClanRecord_LoadsTheClan_AndItsCommandLoadsTheMembers()
        {
            // Clan 5 is seeded on master. Its names are already set when the constructor returns.
            var clan = new ClanRecordViewModel(5);
            Assert.Equal("Night Runners", clan.Name);
            Assert.Equal("NR", clan.ShortName);

            clan.LoadClanDetailsCommand.Execute(null);

            // Members arrive in the background, so the test polls. Bobby is the only seeded
            // character with ClanId 5, and his Online "1" shows as online.
            WaitFor(() => clan.Member.Count == 1);
            Assert.Equal("Bobby", clan.Member[0].Name);
            Assert.True(clan.Member[0].IsOnline);
        }
    }
}
