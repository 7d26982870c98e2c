// Stand-in for the game's backend: an in-memory store and the service clients that the suite
// calls. Every call works on the store; a call with an unknown token fails.
using System;
using System.Collections.Generic;
using System.Linq;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Dto.Links;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.CharacterManagement;
using NeocronSuite.Core.CommunicationProvider;
using NeocronSuite.Core.EnvironmentManagement;
using NeocronSuite.Core.SessionManagement;
using NeocronSuite.Core.SupportManagement;
using uneX.Hurricane.Extensions;

namespace NeocronSuite.Core.Services
{
    /// <summary>
    /// Holds the backend's clients and its store.
    /// </summary>
    public static class NeocronBackend
    {
        public static BackendStore Store { get; private set; } = new BackendStore();
        public static AccountManagementClient AccountManagement { get; } = new AccountManagementClient();
        public static SupportManagementClient SupportManagement { get; } = new SupportManagementClient();
        public static EnvironmentManagementClient EnvironmentManagement { get; } = new EnvironmentManagementClient();
        public static CharacterManagementClient CharacterManagement { get; } = new CharacterManagementClient();
        public static CommunicationProviderClient CommunicationProvider { get; } = new CommunicationProviderClient();

        /// <summary>
        /// Starts again with an empty store.
        /// </summary>
        public static void Reset()
        {
            Store = new BackendStore();
        }
    }

    /// <summary>
    /// The backend's data. The Add calls seed it; nothing is there by default.
    /// </summary>
    public class BackendStore
    {
        internal readonly List<AccountData> Accounts = new List<AccountData>();
        internal readonly List<UserLog> UserLogs = new List<UserLog>();
        internal readonly List<ServerConfiguration> Servers = new List<ServerConfiguration>();
        internal readonly List<string> Tokens = new List<string>();
        internal readonly Dictionary<string, List<ExtendedCharacter>> Characters = PerServer<ExtendedCharacter>();
        internal readonly Dictionary<string, List<Clan>> Clans = PerServer<Clan>();
        internal readonly Dictionary<string, List<ExtendedCheater>> Cheaters = PerServer<ExtendedCheater>();
        internal readonly Dictionary<string, List<CharacterRevision>> Revisions = PerServer<CharacterRevision>();

        /// <summary>
        /// Mails sent to customers: receiver, subject and message.
        /// </summary>
        public List<string[]> Outbox { get; } = new List<string[]>();

        private static Dictionary<string, List<T>> PerServer<T>()
        {
            return new Dictionary<string, List<T>>(StringComparer.OrdinalIgnoreCase);
        }

        internal static List<T> On<T>(Dictionary<string, List<T>> perServer, string server)
        {
            if (!perServer.TryGetValue(server, out var list))
            {
                perServer[server] = list = new List<T>();
            }
            return list;
        }

        internal static List<T> Copies<T>(IEnumerable<T> items) where T : new()
        {
            return items.Select(item => item.CopyPropertiesTo<T>()).ToList();
        }

        internal static AccountData Copy(AccountData data)
        {
            return new AccountData
            {
                Account = data.Account.CopyPropertiesTo<User>(),
                Details = data.Details.CopyPropertiesTo<Account>(),
                AdditionalData = data.AdditionalData?.CopyPropertiesTo<AdditionalUserData>()
            };
        }

        /// <summary>
        /// Adds an account with the next free id for its three parts and returns that id.
        /// </summary>
        public int AddAccount(string name, string password, string email = null, byte[] gmFlags = null)
        {
            var id = Accounts.Count == 0 ? 1 : Accounts.Max(a => a.Account.Id) + 1;
            Accounts.Add(new AccountData
            {
                Account = new User { Id = id, Name = name, Password = password, GmFlags = gmFlags ?? new byte[4] },
                Details = new Account { Id = id, Email = email, StartDate = DateTime.Now },
                AdditionalData = new AdditionalUserData { Id = id, AssignedUser = name }
            });
            return id;
        }

        public void AddUserLog(int accountId, UserLogEnums type, string message, DateTime timeStamp)
        {
            UserLogs.Add(new UserLog { Identifier = Guid.NewGuid().ToString(), User = accountId, Type = type, Message = message, TimeStamp = timeStamp, Context = "BACKEND" });
        }

        public void AddServer(string name, string category)
        {
            Servers.Add(new ServerConfiguration { Name = name, Category = category });
        }

        public void AddCharacter(string server, ExtendedCharacter character)
        {
            On(Characters, server).Add(character);
        }

        public void AddClan(string server, Clan clan)
        {
            On(Clans, server).Add(clan);
        }

        public void AddCheater(string server, ExtendedCheater cheater)
        {
            On(Cheaters, server).Add(cheater);
        }

        /// <summary>
        /// Gives a session for a matching name and password, or null. The session belongs to a
        /// game master when the user's GmFlags hold a nonzero byte.
        /// </summary>
        internal SessionDetails Login(string name, string password)
        {
            lock (this)
            {
                var user = Accounts.Select(a => a.Account).FirstOrDefault(u => u.Name == name && u.Password == password);
                if (user == null) return null;
                var session = new SessionDetails { Token = Guid.NewGuid().ToString(), IsGameMaster = user.GmFlags != null && user.GmFlags.Any(b => b != 0) };
                Tokens.Add(session.Token);
                return session;
            }
        }

        internal AccountData Find(int accountId)
        {
            return Accounts.FirstOrDefault(a => a.Account.Id == accountId);
        }

        /// <summary>
        /// The message of the account's newest connection log.
        /// </summary>
        internal string LastKnownIp(int accountId)
        {
            return UserLogs.Where(log => log.User == accountId && log.Type == UserLogEnums.Connection)
                .OrderByDescending(log => log.TimeStamp).FirstOrDefault()?.Message;
        }

        internal IEnumerable<AccountData> Search(SearchAccountBy searchBy, string term, IEnumerable<ExtendedCharacter> characters)
        {
            switch (searchBy)
            {
                case SearchAccountBy.AccountName:
                    return Accounts.Where(a => string.Equals(a.Account.Name, term, StringComparison.OrdinalIgnoreCase));
                case SearchAccountBy.CharacterName:
                    var owners = characters.Where(c => string.Equals(c.Name, term, StringComparison.OrdinalIgnoreCase)).Select(c => c.AccountId).ToList();
                    return Accounts.Where(a => owners.Contains(a.Account.Id));
                case SearchAccountBy.Id:
                    return Accounts.Where(a => a.Account.Id.ToString() == term);
                default:
                    return Accounts.Where(a => LastKnownIp(a.Account.Id) == term);
            }
        }

        /// <summary>
        /// Writes the ban date (when one is given) and a log of the given kind for each account.
        /// The reason is the log's message, and it is mailed to the customer.
        /// </summary>
        internal SupportManagement.BasicResult Moderate(List<int> accountIds, string reason, UserLogEnums type, DateTime? bannedDate)
        {
            foreach (var id in accountIds)
            {
                var account = Find(id);
                if (account == null) return new SupportManagement.BasicResult { ExceptionMessage = $"Account {id} does not exist." };
                if (bannedDate.HasValue) account.Details.BannedDate = bannedDate.Value;
                AddUserLog(id, type, reason, DateTime.Now);
                Outbox.Add(new[] { account.Details.Email, type.ToString(), reason });
            }
            return new SupportManagement.BasicResult();
        }
    }

    /// <summary>
    /// Base of the clients: checks the token and works on the store under its lock.
    /// </summary>
    public abstract class BackendClient
    {
        protected static T Call<T>(string token, Func<BackendStore, T> work) where T : BackendResult, new()
        {
            var store = NeocronBackend.Store;
            lock (store)
            {
                var result = store.Tokens.Contains(token) ? work(store) : new T { ExceptionMessage = "The session token is not valid." };
                result.RequestSucceeded = result.ExceptionMessage == null;
                return result;
            }
        }
    }
}

namespace NeocronSuite.Core.AccountManagement
{
    using NeocronSuite.Core.Services;

    public enum SearchAccountBy
    {
        AccountName,
        CharacterName,
        Id,
        LastKnownIp
    }

    public class BasicResult : BackendResult
    {
    }

    public class AccountsResult : BasicResult
    {
        public List<AccountData> Accounts { get; set; }
    }

    public class UserLogsResult : BasicResult
    {
        public List<UserLog> Logs { get; set; }
    }

    public class UserRegistrationRequest
    {
        public string DesiredUserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public string Title { get; set; }
        public string Country { get; set; }
    }

    public class AccountManagementClient : BackendClient
    {
        public AccountsResult GetAccountsBy(string token, SearchAccountBy searchBy, string term)
        {
            return Call(token, store => new AccountsResult
            {
                Accounts = store.Search(searchBy, term, store.Characters.Values.SelectMany(c => c)).Select(BackendStore.Copy).ToList()
            });
        }

        /// <summary>
        /// Searches the accounts that own characters on the given server. A hit carries only the
        /// account's id and name.
        /// </summary>
        public AccountsResult GetGameServerAccountsBy(string token, SearchAccountBy searchBy, string term, string server)
        {
            return Call(token, store =>
            {
                var characters = BackendStore.On(store.Characters, server);
                return new AccountsResult
                {
                    Accounts = store.Search(searchBy, term, characters)
                        .Where(a => characters.Any(c => c.AccountId == a.Account.Id))
                        .Select(a => new AccountData { Account = new User { Id = a.Account.Id, Name = a.Account.Name } }).ToList()
                };
            });
        }

        /// <summary>
        /// Stores the three parts of each account by its id.
        /// </summary>
        public BasicResult SetAccounts(string token, List<AccountData> accounts)
        {
            return Call(token, store =>
            {
                foreach (var data in accounts)
                {
                    store.Accounts.RemoveAll(a => a.Account.Id == data.Account.Id);
                    store.Accounts.Add(BackendStore.Copy(data));
                }
                return new BasicResult();
            });
        }

        public UserLogsResult GetUserLogs(string token, SearchAccountBy searchBy, string term, bool ignoreConnectionLogs)
        {
            return Call(token, store =>
            {
                var ids = store.Search(searchBy, term, store.Characters.Values.SelectMany(c => c)).Select(a => a.Account.Id).ToList();
                return new UserLogsResult
                {
                    Logs = BackendStore.Copies(store.UserLogs.Where(log => ids.Contains(log.User) && !(ignoreConnectionLogs && log.Type == UserLogEnums.Connection)))
                };
            });
        }

        public BasicResult AddUserLog(string token, UserLog log)
        {
            return Call(token, store =>
            {
                store.UserLogs.Add(log.CopyPropertiesTo<UserLog>());
                return new BasicResult();
            });
        }

        /// <summary>
        /// Refuses a name that is taken.
        /// </summary>
        public BasicResult CreateAccount(string token, UserRegistrationRequest request)
        {
            return Call(token, store =>
            {
                if (store.Accounts.Any(a => string.Equals(a.Account.Name, request.DesiredUserName, StringComparison.OrdinalIgnoreCase)))
                {
                    return new BasicResult { ExceptionMessage = $"The account name '{request.DesiredUserName}' is taken." };
                }
                store.AddAccount(request.DesiredUserName, request.Password, request.Email);
                return new BasicResult();
            });
        }
    }
}

namespace NeocronSuite.Core.SupportManagement
{
    using NeocronSuite.Core.Services;

    public enum SearchCheaterBy
    {
        Name
    }

    public class BasicResult : BackendResult
    {
    }

    public class CheaterLogsResult : BasicResult
    {
        public List<ExtendedCheater> Cheaters { get; set; }
    }

    public class CharacterRevision
    {
        public int CharacterId { get; set; }
        public byte[] CharSysInfo { get; set; }
    }

    public class CharacterRevisionsResult : BasicResult
    {
        public List<CharacterRevision> Revisions { get; set; }
    }

    public class SupportManagementClient : BackendClient
    {
        public BasicResult BanAccounts(string token, List<int> accountIds, string reason, DateTime bannedDate)
        {
            return Call(token, store => store.Moderate(accountIds, reason, UserLogEnums.TempBanned, bannedDate));
        }

        public BasicResult PermBanAccounts(string token, List<int> accountIds, string reason)
        {
            return Call(token, store => store.Moderate(accountIds, reason, UserLogEnums.PermBanned, new DateTime(2099, 12, 31)));
        }

        public BasicResult LiftAccounts(string token, List<int> accountIds, string reason)
        {
            return Call(token, store => store.Moderate(accountIds, reason, UserLogEnums.Lifted, default(DateTime)));
        }

        public BasicResult WarnAccounts(string token, List<int> accountIds, string reason)
        {
            return Call(token, store => store.Moderate(accountIds, reason, UserLogEnums.Warned, null));
        }

        public CheaterLogsResult GetCheaterLogs(string token, SearchCheaterBy searchBy, string name, string server)
        {
            return Call(token, store => new CheaterLogsResult
            {
                Cheaters = BackendStore.Copies(BackendStore.On(store.Cheaters, server).Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
            });
        }

        /// <summary>
        /// Fails when the character has no revision on the server.
        /// </summary>
        public CharacterRevisionsResult GetCharacterRevisions(string token, int characterId, string server)
        {
            return Call(token, store =>
            {
                var revisions = BackendStore.On(store.Revisions, server).Where(r => r.CharacterId == characterId).ToList();
                return revisions.Any()
                    ? new CharacterRevisionsResult { Revisions = revisions }
                    : new CharacterRevisionsResult { ExceptionMessage = $"Character {characterId} has no revisions on {server}." };
            });
        }
    }
}

namespace NeocronSuite.Core.EnvironmentManagement
{
    using NeocronSuite.Core.Services;

    public class ServerConfiguration
    {
        public string Name { get; set; }
        public string Category { get; set; }
    }

    public class InfrastructureResult : BackendResult
    {
        public List<ServerConfiguration> ServerConfigurations { get; set; }
    }

    public class EnvironmentManagementClient : BackendClient
    {
        public InfrastructureResult GetInfrastructure(string token)
        {
            return Call(token, store => new InfrastructureResult { ServerConfigurations = BackendStore.Copies(store.Servers) });
        }
    }
}

namespace NeocronSuite.Core.CharacterManagement
{
    using NeocronSuite.Core.Services;

    public enum SearchCharacterBy
    {
        AccountId,
        ClanId
    }

    public enum SearchClanBy
    {
        Id
    }

    public class ExtendedCharacter : Character
    {
        public string Sector { get; set; }
    }

    public class CharactersResult : BackendResult
    {
        public List<ExtendedCharacter> Characters { get; set; }
    }

    public class ClansResult : BackendResult
    {
        public List<Clan> Clans { get; set; }
    }

    public class CharacterManagementClient : BackendClient
    {
        public CharactersResult GetExtendedCharactersBy(string token, SearchCharacterBy searchBy, string term, string server)
        {
            return Call(token, store => new CharactersResult
            {
                Characters = BackendStore.Copies(BackendStore.On(store.Characters, server)
                    .Where(c => (searchBy == SearchCharacterBy.AccountId ? c.AccountId : c.ClanId).ToString() == term))
            });
        }

        public ClansResult GetClansBy(string token, SearchClanBy searchBy, string term, string server)
        {
            return Call(token, store => new ClansResult { Clans = BackendStore.Copies(BackendStore.On(store.Clans, server).Where(c => c.Id.ToString() == term)) });
        }

        /// <summary>
        /// Stores each character's data on the server and keeps its old blob as a revision.
        /// </summary>
        public BackendResult UpdateCharacters(string token, List<Character> characters, string server)
        {
            return Call(token, store =>
            {
                foreach (var character in characters)
                {
                    var stored = BackendStore.On(store.Characters, server).FirstOrDefault(c => c.Id == character.Id);
                    if (stored == null) return new BackendResult { ExceptionMessage = $"Character {character.Id} does not exist on {server}." };
                    BackendStore.On(store.Revisions, server).Add(new CharacterRevision { CharacterId = stored.Id, CharSysInfo = stored.CharSysInfo });
                    character.CopyPropertiesTo(stored);
                }
                return new BackendResult();
            });
        }
    }
}

namespace NeocronSuite.Core.CommunicationProvider
{
    using NeocronSuite.Core.Services;

    public class BasicResult : BackendResult
    {
    }

    public class CommunicationProviderClient : BackendClient
    {
        public BasicResult SendEmail(string token, string subject, string message, string receiver)
        {
            return Call(token, store =>
            {
                store.Outbox.Add(new[] { receiver, subject, message });
                return new BasicResult();
            });
        }
    }
}
