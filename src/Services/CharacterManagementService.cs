/*
 * Reads characters and clans from a given server through the core character management and writes
 * edited characters back. Reads return an empty list on a failed request. Writes are skipped for
 * the listed server names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Core;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.SessionManagement;
using Neocron.Pegasus.Data.Dto;
using uneX.Hurricane.Extensions;

namespace NeocronSuite.Plugins.AccountManagement.Services
{
    public class CharacterManagementService:NeocronSuiteService
    {
        public List<ExtendedCharacter> GetCharacters(SessionDetails currentSession, string searchTerm,SearchCharacterBy searchMode,string server = "master")
        {
            try
            {
                var result = CharacterManagement.GetExtendedCharactersBy(currentSession.Token,searchMode,searchTerm,server);
                // A failed request gives an empty list. An exception is logged at error level,
                // with the message prefixed "Warn:", and gives null.
                return !result.RequestSucceeded ? new List<ExtendedCharacter>() : result.Characters;
            }
            catch (Exception e)
            {
                Log($"Warn: {e}", LogLevel.Error);
                return null;
            }
        }

        public List<Clan> GetClans(SessionDetails currentSession, string searchTerm, SearchClanBy searchMode, string server = "master")
        {
            // There is no try here, so exceptions from GetClansBy reach the caller.
            var result = CharacterManagement.GetClansBy(currentSession.Token, searchMode, searchTerm, server);
            return result.RequestSucceeded ? result.Clans : new List<Clan>();
        }

        public void PersistCharacters(SessionDetails currentSession, ObservableCollection<ExtendedCharacter> characters, string server)
        {
            if(characters == null) return;

            //do not allow updates on master server
            if (server.ToLower().Equals("mars") ||
                server.ToLower().Equals("terra") ||
                server.ToLower().Equals("mercury"))
            {
                return;
            }

            // Each ExtendedCharacter is copied into a new Character before sending. The update's
            // result is not returned, so the caller gets no success or error feedback.
            var convChars = characters.Select(x => x.CopyPropertiesTo<Character>()).ToList();
            CharacterManagement.UpdateCharacters(currentSession.Token, convChars, server);
        }
    }
}
