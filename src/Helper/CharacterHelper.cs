/*
 * Builds a CharacterRecordViewModel from a Character DTO. It fills a new record or refills one
 * passed in, and can create a clan view model from the character's ClanId.
 */
using NeocronSuite.Core.Helpers;
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using Neocron.Pegasus.Data.Dto;

namespace NeocronSuite.Plugins.AccountManagement.Helper
{
    public static class CharacterHelper
    {
        public static CharacterRecordViewModel ConvertToCharacterRecord(Character character,bool fetchClan = true, CharacterRecordViewModel characterRecordViewModel = null)
        {
            var characterRecord = characterRecordViewModel ?? new CharacterRecordViewModel();
            characterRecord.Id = character.Id;
            // Online goes through Convert.ToInt32 and any nonzero value means online. For example,
            // 1 or 2 gives true and 0 gives false.
            characterRecord.IsOnline = MapOnlineToBoolean(System.Convert.ToInt32(character.Online));
            characterRecord.LastConnectTime = character.LastConnectTime;
            characterRecord.Name = character.Name;
            characterRecord.CharSysInfo = character.CharSysInfo;
            // With fetchClan false, Clan is left as it was, so a reused record keeps its previous
            // clan.
            if (fetchClan)
            {
                characterRecord.Clan = new ClanRecordViewModel(character.ClanId);
            }
            return characterRecord;
        }



        private static bool MapOnlineToBoolean(int online)
        {
            return online != 0;
        } 
    }
}
