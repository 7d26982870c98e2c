/*
 * Tests character lookup per server, writing edited characters back, and the merging of cheat
 * logs. The write tests fetch Alice's character from one server, change its CharSysInfo from the
 * seeded {1} to {9}, and then read the stored record again. Cheat logs are read through
 * SupportService, using the per-server and master entries from the seed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Plugins.AccountManagement.Services;
using Xunit;

namespace NeocronSuite.Plugins.AccountManagement.Tests
{
    public class CharacterServiceTests : SeededBackend
    {
        private readonly CharacterManagementService _service = new CharacterManagementService();

        [Fact]
        public void GetCharacters_ByAccountOnServer()
        {
            // Alice's "Aly" is seeded on Pluto and Mars but not on Saturn.
            Assert.Equal("Aly", Assert.Single(_service.GetCharacters(GameMaster, Alice.ToString(), SearchCharacterBy.AccountId, "Pluto")).Name);
            Assert.Empty(_service.GetCharacters(GameMaster, Alice.ToString(), SearchCharacterBy.AccountId, "Saturn"));
        }

        [Fact]
        public void PersistCharacters_LeavesProtectedServersAlone()
        {
            // The Mars edit is sent under the server names "MARS", "Terra" and "mercury". The
            // stored Mars record still holds {1} afterwards, while the same kind of write to Pluto
            // stores {9}.
            foreach (var server in new[] { "MARS", "Terra", "mercury" })
            {
                _service.PersistCharacters(GameMaster, Edited("Mars"), server);
            }
            Assert.Equal(new byte[] { 1 }, Stored("Mars").CharSysInfo);

            _service.PersistCharacters(GameMaster, Edited("Pluto"), "Pluto");
            Assert.Equal(new byte[] { 9 }, Stored("Pluto").CharSysInfo);
        }

        [Fact]
        public void GetCheatLogs_MergesServerAndMaster()
        {
            // Alice has one cheat entry on Pluto (LongAgo) and one on master a day later. Asking
            // for Pluto returns both, oldest first, while asking for master returns only master's
            // entry.
            var logs = new SupportService().GetCheatLogs(GameMaster, "Alice", "Pluto").ToList();

            Assert.Equal(new[] { LongAgo, LongAgo.AddDays(1) }, logs.Select(log => log.Time));
            Assert.Single(new SupportService().GetCheatLogs(GameMaster, "Alice", "master"));
        }

        /// <summary>
        /// Wraps the edited character in the collection type that PersistCharacters takes.
        /// </summary>
        private ObservableCollection<ExtendedCharacter> Edited(string server)
        {
            var character = Stored(server);
            character.CharSysInfo = new byte[] { 9 };
            return new ObservableCollection<ExtendedCharacter> { character };
        }

        private ExtendedCharacter Stored(string server)
        {
            return _service.GetCharacters(GameMaster, Alice.ToString(), SearchCharacterBy.AccountId, server).Single();
        }
    }
}
