/*
 * Adapts the SugarCRM backend factory to a Google mail repository. It builds GoogleConnector
 * objects from stored connection settings, wraps them in GoogleAdapter objects, and sets each
 * connector's root folder from the sync template's module and the item's folder path. During a
 * sync, ProcessorInit must run first: it resets the shared expression-engine namespaces and loads
 * the Google conversion and repository definitions. ProcessorInitExchangeAdapter then reuses or
 * creates the processor's adapter stored under the "Google" key. The other overrides test
 * connections, create the folder monitor, delete items and remove the root label through that
 * connector.
 */
using System.Collections.Generic;
using VALRABEX.Common;
using VALRABEX.Common.Model;
using VALRABEX.Common.Sync;
using GM.Sync;
using GM.Sync.Processor;
using GM.Sync.Settings;
using GM.Sync.Sugar;
using GoogleAdapterNS;

namespace GoogleSugarFactory
{
    public class GoogleSugarCrmBackendFactory : SugarCrmBackendFactory
    {
        /// <summary>
        /// Only the two connection-test methods pass GO to GoogleConnector; the other methods build
        /// connectors without it.
        /// </summary>
        public GlobalOptions GO { get; set; }
        public override string MailRepositoryId
        {
            // The same literal is used below as the adapter key in p.Adapters and as a repository
            // key.
            get { return "Google"; }
        }

        /// override CreateExchangeAdapter
        public override SynchAdapter CreateExchangeAdapter(ExchangeSugarSyncSettings SyncSettings, string moduleName, string mUserName, string folderPath, string overrideOptionValues)
        {
            var GCS = new GoogleConnectionSettings(SyncSettings.ExchangeConnectionSettings);
            var GC = new GoogleConnector(GCS.GoogleServiceAccountEmail, GCS.CertFilePath, mUserName);
            // When InitConnection fails the method returns null instead of an adapter, so callers
            // must handle a missing adapter.
            if (GC.InitConnection(GCS))
            {
                var list = new StringList();
                list.FromPath(folderPath, '/');
                GC.SetRootFolderByPath(moduleName, list);

                var adapter = new GoogleAdapter(GC);
                // Overrides are applied only after the root folder has been set on the connector.
                adapter.AdapterOptions.ApplyOverrideOptionValues(overrideOptionValues);
                return adapter;
            }
            return null;
        }

        /** override InitExchangeConnector
         *    
         *  @param user -user sync settings
         * 
         *  @return the user's active mail server connection
         * */
        public override object InitExchangeConnector(UserSyncSettings user)
        {
            var GCS = new GoogleConnectionSettings(user.ExchangeSugarSyncSettings.ExchangeConnectionSettings);

            var GC = new GoogleConnector(GCS.GoogleServiceAccountEmail, GCS.CertFilePath, user.ExchangeUserId);
            // On failure activeMailServerConnection is left as it was, so the previous connection,
            // possibly null, is returned.
            if (GC.InitConnection(GCS))
            {
                user.activeMailServerConnection = GC;
            }
            return user.activeMailServerConnection;
        }

        #region process overrides
        public override ConversionInfo ProcessorInit(SyncProcessor p)
        {
            var path = GlobalOptions.SharedInstance.ResolveTemplatesPath("syncdefs");
            var overridePaths = new List<string> { path };
            // The templates path is always included; the per-settings syncdefs path is added only
            // when both the processor and its settings are non-null.
            if (p != null && p.SyncSettings != null)
            {
                overridePaths.Add(p.SyncSettings.ResolveDataItemPath("syncdefs"));
            }

            ConversionRules.VerboseRules = GlobalOptions.VerboseRules;
            DataItem.VerboseFieldValues = GlobalOptions.VerboseFieldValues;
            Verbose.VerboseSugarInfo = GlobalOptions.VerboseSugarInfo;

            // These collections are static and shared, so clearing them first keeps repeated
            // initializations from stacking entries.
            ExpressionEngine.RuleNamespaces.Clear();
            ExpressionEngine.RuleNamespaceAliases.Clear();
            ExpressionEngine.RuleNamespaces.Add("GM.Sync");
            ExpressionEngine.RuleNamespaceAliases.Add("ExchangeAdapter.Loc", "GM.Common.Locale.Loc");

            var rc = ConversionInfo.Init(ToolContext, path, "GoogleConversionInfo.xml", overridePaths.ToArray(), "GoogleConversionInfo.*.xml");
            RepositoryInfo.knownRepositories["Google"] = RepositoryInfo.Init(path, overridePaths.ToArray(), "Google");
            // The same definitions are registered under both "Google" and the factory Id; if Id is
            // "Google", this line overwrites the previous entry.
            RepositoryInfo.knownRepositories[Id] = RepositoryInfo.Init(path, overridePaths.ToArray(), Id);

            InitFastSync(p);
            return rc;
        }

        public override bool ProcessorInitExchangeAdapter(SyncProcessor p, SyncItemSetting item, ExchangeSyncTemplate template)
        {
            p.OnStatus("$statusConnectingExchange");

            GoogleAdapter adapter = null;

            // The adapter is cached per processor; if the entry is not a GoogleAdapter, the 'as'
            // cast yields null and a new adapter replaces it.
            if (p.Adapters.ContainsKey("Google"))
            {
                adapter = p.Adapters["Google"] as GoogleAdapter;
            }
            var conn = item.UserSyncSettings.ActiveConnection as GoogleConnector;

            if (adapter == null)
            {
                adapter = new GoogleAdapter(conn);
                p.Adapters["Google"] = adapter;
                // The status handler is attached only when the adapter is created, so a reused
                // adapter does not get a second subscription.
                adapter._OnStatus += p.OnStatus;
            }

            if (!adapter.Connector.IsConnected)
            {
                // If reconnecting fails, the method returns false before any folder or option is
                // set; after a successful reconnect, the shared options are marked modified.
                adapter.Connector.Connect();
                if (!adapter.Connector.IsConnected)
                {
                    return false;
                }
                GlobalOptions.SharedInstance.SetModified();
            }
            var targetFolder = "";
            // When Google is the source the root comes from FromModule, otherwise from ToModule.
            if (item.GetTemplate().FromAdapter == "Google")
            {
                targetFolder = item.GetTemplate().FromModule;
            }
            else // sync down: the target adapter is Google
            {
                targetFolder = item.GetTemplate().ToModule;
            }

            adapter.Connector.SetRootFolderByPath(targetFolder, item.ExchangeFolder.Path);
            // These placeholder values map to the Google and CRM user ids and are passed to
            // SetOptions.
            var replaceDictionary = new Dictionary<string, string>();
            replaceDictionary["Google.User"] = item.UserSyncSettings.ExchangeUserId;
            replaceDictionary["Crm.User"] = item.UserSyncSettings.SugarUserId;
            p.SetOptions(adapter, item, replaceDictionary);

            // TimeZoneCode is added after SetOptions has applied the item's options.
            adapter.AdapterOptions.Add("TimeZoneCode", item.UserSyncSettings.GetTimeZone().Id);
            return true;
        }

        public override void ResolveExchangeFolder(SyncItemSetting sis)
        {
            string folderPath = sis.ExchangeFolder.Path;
            var targetFolder = "";
            if (sis.GetTemplate().FromAdapter == "Google")
            {
                targetFolder = sis.GetTemplate().FromModule;
            }
            else // sync down: the target adapter is Google
            {
                targetFolder = sis.GetTemplate().ToModule;
            }

            // There is no null check, so the user's active connection must already be a
            // GoogleConnector.
            var googleConnector = sis.UserSyncSettings.ActiveConnection as GoogleConnector;
            googleConnector.SetRootFolderByPath(targetFolder, sis.ExchangeFolder.Path);
            // The item is initialized only after the root folder has been pointed at the resolved
            // module path.
            sis.Init();
        }
        #endregion

        #region UserFolderMonitor
        public override UserFolderMonitor CreateUserFolderMonitor(SyncProcessor p, UserSyncSettings user)
        {
            var monitor = new UserFolderMonitorGoogle { User = user, Processor = p };
            return monitor;
        }
        #endregion

        #region exchange connection

        public override object GetExchangeConnectionSettingsForDisplay(ExchangeSugarSyncSettings ExchangeSugarSyncSettings)
        {
            var GCS = new GoogleConnectionSettings(ExchangeSugarSyncSettings.ExchangeConnectionSettings);
            // The parsed settings object itself is returned for display.
            return GCS;
        }
      

        public override bool TestExchangeConnection(ExchangeSugarSyncSettings ExchangeSugarSyncSettings, out string lastError)
        {
            var GCS = new GoogleConnectionSettings(ExchangeSugarSyncSettings.ExchangeConnectionSettings);
            // Passing null as the user tests the connection settings without a specific mailbox
            // user; on failure the connector's LastError is returned.
            var GC = new GoogleConnector(GCS.GoogleServiceAccountEmail, GCS.CertFilePath, null, GO);
            if (GC.InitConnection(GCS))
            {
                lastError = "Success";
                return true;
            }
            lastError = GC.LastError;
            return false;
        }

        public override void OnExchangeItemDump(string ioFileName, DataItem item, Dictionary<string, string> _item)
        {
        }

        public override string OnExchangeFieldDump(string ioFileName, object obj)
        {
            return base.OnExchangeFieldDump(ioFileName, obj);
        }
        #endregion


        #region Support for delete
        /// <summary>
        /// Returning true lets callers use DeleteExchangeItems for this repository.
        /// </summary>
        public override bool IsDeleteExchangeItemsSupported()
        {
            return true;
        }

        /// <summary>
        /// The adapter passed in must be a GoogleAdapter, because deletion is delegated to its
        /// DeleteItems.
        /// </summary>
        public override void DeleteExchangeItems(string moduleName, string itemId,string ioFileName, SynchAdapter adapter, bool moveToDeletedItems)
        {
            (adapter as GoogleAdapter).DeleteItems(moduleName, itemId,ioFileName);
        }
        #endregion

        #region other
        public override bool TestExchangeUserConnection(UserSyncSettings uss, out string errorMessage)
        {
            var GCS = new GoogleConnectionSettings(uss.ExchangeSugarSyncSettings.ExchangeConnectionSettings);
            // Unlike TestExchangeConnection, this test uses the user's own id and reports an empty
            // message on success.
            var GC = new GoogleConnector(GCS.GoogleServiceAccountEmail, GCS.CertFilePath, uss.ExchangeUserId, GO);
            if (GC.InitConnection(GCS))
            {
                errorMessage = "";
                return true;
            }
            errorMessage = GC.LastError;
            return false;
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// Removes the root label through the GoogleAdapter's connector, so the adapter must be a
        /// GoogleAdapter.
        /// </summary>
        public override void DeleteExchangeFolder(SynchAdapter adapter)
        {
            (adapter as GoogleAdapter).Connector.DeleteRootLabel();
        }

        #endregion

    }
}
