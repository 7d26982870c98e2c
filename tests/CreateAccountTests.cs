/*
 * Drives the create-account view model's command and checks two things: the message it sets, and
 * whether an account exists at id 4, the id after the three seeded accounts. Each test starts from
 * a valid request for Carol and changes one thing: the second password, the name, or the signed-in
 * session.
 */
using System.Collections.Generic;
using Neocron.Pegasus.Data.Dto;
using NeocronSuite.Core.AccountManagement;
using NeocronSuite.Core.SessionManagement;
using NeocronSuite.Plugins.AccountManagement.Services;
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using Xunit;

namespace NeocronSuite.Plugins.AccountManagement.Tests
{
    public class CreateAccountTests : SeededBackend
    {
        /// <summary>
        /// Both passwords match and all fields are filled, so only the changes a test makes can
        /// cause a failure.
        /// </summary>
        private readonly CreateAccountViewModel _viewModel = new CreateAccountViewModel(null)
        {
            DesiredUserName = "Carol", Password = "pw-c", Password2 = "pw-c", Email = "carol@example.org"
        };

        [Fact]
        public void GoodRequest_CreatesTheAccount()
        {
            _viewModel.CreateAccountCommand.Execute(null);

            Assert.Equal("Account 'Carol' successfully created!", _viewModel.Message);
            Assert.Equal("carol@example.org", Assert.Single(NewAccount()).Details.Email);
        }

        [Fact]
        public void MismatchedPasswords_CreateNothing()
        {
            // The mismatch is caught before any account is stored, as the empty lookup shows.
            _viewModel.Password2 = "other";

            _viewModel.CreateAccountCommand.Execute(null);

            Assert.Equal("Passwords are not matching!", _viewModel.Message);
            Assert.Empty(NewAccount());
        }

        [Fact]
        public void TakenName_GivesTheBackendsRefusal()
        {
            // The lowercase "bob" is refused as taken although the seeded name is "Bob". The
            // message repeats the backend's reason after its own prefix.
            _viewModel.DesiredUserName = "bob";

            _viewModel.CreateAccountCommand.Execute(null);

            Assert.Equal("Creation of account 'bob' failed: The account name 'bob' is taken.", _viewModel.Message);
        }

        [Fact]
        public void WithoutASession_NothingIsCreatedAndTheFailureIsShown()
        {
            // With the wrong password there is no usable session, and the command's message
            // carries the exception's type name. The game master signs in again before NewAccount,
            // whose lookup uses the current session, so the empty result reflects the store.
            SessionManager.Current.Login("gm", "wrong");

            _viewModel.CreateAccountCommand.Execute(null);

            Assert.Contains("NullReferenceException", _viewModel.Message);
            SessionManager.Current.Login("gm", "secret");
            Assert.Empty(NewAccount());
        }

        /// <summary>
        /// The accounts with the next free id, which a new account takes.
        /// </summary>
        private static List<AccountData> NewAccount()
        {
            return new AccountManagementService().GetAccountData(GameMaster, "4", SearchAccountBy.Id);
        }
    }
}
