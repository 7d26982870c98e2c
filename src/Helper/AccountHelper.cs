/*
 * Converts between the AccountData transfer object, which has AdditionalData, Account and Details
 * parts, and the UserRecordViewModel. Each direction copies matching properties with
 * ObjectHelpers.CopyProperties. It then sets the names, ids and GM flags by hand, so those values
 * hold whatever the copies wrote. ConvertToAccountData reverses ConvertToUserRecord, so a record
 * edited in the UI can be sent back.
 */
using NeocronSuite.Core.Helpers;
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Dto.Links;

namespace NeocronSuite.Plugins.AccountManagement.Helper
{
    public static class AccountHelper
    {
        public static UserRecordViewModel ConvertToUserRecord(this AccountData accountData,
            UserRecordViewModel userRecordViewModel = null, MainViewModel mainViewModel = null)
        {
            // A passed-in view model is refilled in place. Otherwise a new one is built, with a
            // MainViewModel that may be null.
            var userRecord = userRecordViewModel ?? new UserRecordViewModel(mainViewModel);

            if (accountData.AdditionalData == null)
            {
                // This mutates the caller's AccountData, which keeps the empty object afterwards.
                // Without it, the copy and the read of AdditionalData.Id below would fail on null.
                // Account and Details get no such guard.
                accountData.AdditionalData = new AdditionalUserData();    
            }

            ObjectHelpers.CopyProperties(accountData.AdditionalData, userRecord);
            ObjectHelpers.CopyProperties(accountData.Account, userRecord);
            ObjectHelpers.CopyProperties(accountData.Details, userRecord);
                

            // These assignments run after all three copies, so these fields are never left to
            // whichever copy ran last.
            userRecord.AccountName = accountData.Account.Name;
            userRecord.AccountId = accountData.Account.Id;
            // The check is strictly after local now. A ban ending tomorrow gives true, and one
            // ending now or in the past gives false.
            userRecord.IsBanned = (accountData.Details.BannedDate > System.DateTime.Now);
            userRecord.CustomerId = accountData.AdditionalData.Id;
            userRecord.DetailId = accountData.Details.Id;
            userRecord.GmFlags = accountData.Account.GmFlags;
            return userRecord;
        }

        public static AccountData ConvertToAccountData(UserRecordViewModel selectedUserRecord)
        {
            // The ids are seeded in the initializer. The copies below may overwrite them, and the
            // name and flags are set again afterwards. AssignedUser takes the account name.
            var accountData = new AccountData
            {
                Details = new Account { Id = selectedUserRecord.DetailId },
                AdditionalData = new AdditionalUserData
                {
                    Id = selectedUserRecord.CustomerId,
                    AssignedUser = selectedUserRecord.AccountName
                },
                Account = new User { Id = selectedUserRecord.AccountId }
            };

            ObjectHelpers.CopyProperties(selectedUserRecord, accountData.Details);
            ObjectHelpers.CopyProperties(selectedUserRecord, accountData.AdditionalData);
            ObjectHelpers.CopyProperties(selectedUserRecord, accountData.Account);

            accountData.Account.Name = selectedUserRecord.AccountName;
            accountData.Account.GmFlags = selectedUserRecord.GmFlags;
            return accountData;
        }

    }
}
