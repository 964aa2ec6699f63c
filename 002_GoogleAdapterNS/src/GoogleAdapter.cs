using Google.Contacts;
using VALRABEX.Common.Sync;

namespace GoogleAdapterNS
{
    /// <summary>
    /// Sync adapter for a Google account; it works through the account's connector.
    /// </summary>
    public class GoogleAdapter : SynchAdapter
    {
        /// <summary>
        /// Create a Google adapter.
        /// </summary>
        /// <param name="connector">Connector to the Google account</param>
        public GoogleAdapter(GoogleConnector connector)
        {
            Connector = connector;
        }

        /// <summary>
        /// Connector to the Google account
        /// </summary>
        public GoogleConnector Connector { get; private set; }

        /// <summary>
        /// Delete an item from the store of the module that SetRootFolderByPath chose.
        /// </summary>
        /// <param name="moduleName">Name of the module</param>
        /// <param name="itemId">Google id of the item</param>
        /// <param name="ioFileName">Dump file of the sync run</param>
        public void DeleteItems(string moduleName, string itemId, string ioFileName)
        {
            if ((moduleName == "Emails") || (moduleName.StartsWith("Emails.")) || (moduleName.StartsWith("Folders")))
            {
                Connector.GmailSvc.Users.Messages.Delete("me", itemId).Execute();
            }
            else if (moduleName == "Appointments")
            {
                Connector.CalendarSvc.Events.Delete(Connector.LastCalendarId, itemId).Execute();
            }
            else if (moduleName == "Contacts")
            {
                Connector.ContactSvc.Delete(new Contact { Id = itemId });
            }
            else if (moduleName == "Tasks")
            {
                Connector.TasksSvc.Tasks.Delete(Connector.LastTaskListId, itemId).Execute();
            }
            else
            {
                return;
            }
            if (_OnStatus != null)
            {
                _OnStatus("Deleted " + moduleName + " item " + itemId);
            }
        }
    }
}
