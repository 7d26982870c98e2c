/*
 * Sends an email through the core communication provider with the session token.
 */
using NeocronSuite.Core;
using NeocronSuite.Core.CommunicationProvider;
using NeocronSuite.Core.SessionManagement;

namespace NeocronSuite.Plugins.AccountManagement.Services
{
    class CommunicationService:NeocronSuiteService
    {

        public BasicResult SendEmail(SessionDetails currentSession, string subject, string message, string receiver)
        {
            var result = CommunicationProvider.SendEmail(currentSession.Token, subject, message, receiver);

            // On success a new default BasicResult is returned instead of the provider's. On
            // failure the provider's result passes through with its error details.
            return result.RequestSucceeded ? new BasicResult() : result;
        }
    }
}
