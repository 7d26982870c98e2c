// Stand-in for the suite's character editor, a plug-in that claims ".csi" content. With no editor
// to show, it hands the content it was given straight back to the message's source.
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Core.Messages;

namespace NeocronSuite.Core.CharacterEditor
{
    public class CharacterEditorPlugin : INeocronSuitePlugin
    {
        public CanHandleRequestResult CanHandleMessage(INeocronSuitePluginMessage pluginMessage)
        {
            return (pluginMessage as HandleContentMessage)?.ContentType == ".csi" ? new CanHandleRequestResult() : null;
        }

        /// <summary>
        /// Answers with a new message that carries the same name, content type and context, and
        /// the content it was given.
        /// </summary>
        public void HandlePluginMessage(INeocronSuitePluginMessage pluginMessage)
        {
            var message = (HandleContentMessage)pluginMessage;
            message.Source.HandlePluginMessage(new HandleContentMessage
            {
                Name = message.Name,
                ContentType = message.ContentType,
                Context = message.Context,
                Content = message.Content
            });
        }
    }
}
