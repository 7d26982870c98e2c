// Stand-in for the game's data types: only the members that the plug-in uses, directly or
// through name-based copying, and the keys the backend searches by.
using System;
using Neocron.Pegasus.Data.Dto.Links;

namespace Neocron.Pegasus.Data.Enums
{
    /// <summary>
    /// Comment &lt; Warned &lt; TempBanned &lt; PermBanned is the order the indicator compares on. The
    /// converter's names are aliases of the same log kinds.
    /// </summary>
    public enum UserLogEnums
    {
        Info,
        Connection,
        Modification,
        CheatViolation,
        Lifted,
        Comment,
        Warned,
        TempBanned,
        PermBanned,
        Ban = PermBanned,
        TemporaryBan = TempBanned,
        Warn = Warned,
        Lift = Lifted
    }

    public enum SystemLogEnums
    {
        Critical,
        Info,
        Verbose,
        Warning,
        Error,
        Warn
    }
}

namespace Neocron.Pegasus.Data.Dto
{
    using Neocron.Pegasus.Data.Enums;

    public class AccountData
    {
        public User Account { get; set; }
        public Account Details { get; set; }
        public AdditionalUserData AdditionalData { get; set; }
    }

    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public byte[] GmFlags { get; set; }
    }

    public class Account
    {
        public int Id { get; set; }
        public DateTime BannedDate { get; set; }
        public string Email { get; set; }
        public string CdKey { get; set; }
        public int HasAcceptedGdpr { get; set; }
        public int HasAcceptedAgeCheck { get; set; }
        public int HasAcceptedMailing { get; set; }
        public string SecurityQuestion { get; set; }
        public string SecurityAnswer { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime LastCreateTime { get; set; }
        public DateTime LastConnectTime { get; set; }
        public sbyte Paymentplan { get; set; }
        public int Gamepoints { get; set; }
        public int Forum { get; set; }
        public string Online { get; set; }
        public string RecoveryToken { get; set; }
    }

    public class UserLog
    {
        public string Identifier { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Context { get; set; }
        public int User { get; set; }
        public UserLogEnums Type { get; set; }
    }

    public class Character
    {
        public int Id { get; set; }
        public int AccountId { get; set; }
        public string Name { get; set; }
        public string Online { get; set; }
        public DateTime LastConnectTime { get; set; }
        public byte[] CharSysInfo { get; set; }
        public int ClanId { get; set; }
    }

    public class Clan
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public int FactionId { get; set; }
    }

    public class ExtendedCheater
    {
        public string Name { get; set; }
        public DateTime Time { get; set; }
    }
}

namespace Neocron.Pegasus.Data.Dto.Links
{
    public class AdditionalUserData
    {
        public int Id { get; set; }
        public string AssignedUser { get; set; }
    }
}
