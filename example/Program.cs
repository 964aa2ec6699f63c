// Does the sync engine's part for the Google backend factory: builds the settings and one user,
// then calls the factory's jobs in the engine's order and prints what each gives back.
// Usage: Example <client-secret path> <account email> <folder path>
using System;
using System.Linq;
using GM.Sync.Processor;
using GM.Sync.Settings;
using Google.Apis.Gmail.v1;
using GoogleAdapterNS;
using GoogleSugarFactory;

static class Program {
    static int Main(string[] args) {
        // Exits with 2 on fewer than three arguments, 1 when no connector is created, and 0
        // otherwise.
        if (args.Length < 3) {
            Console.WriteLine("Usage: Example <client-secret path> <account email> <folder path>");
            return 2;
        }
        string secret = args[0], email = args[1], folderPath = args[2];

        var user = new UserSyncSettings {
            ExchangeUserId = email,
            SugarUserId = "crm-user",
            ExchangeSugarSyncSettings = new ExchangeSugarSyncSettings { Id = "example", SugarSchedule = TimeSpan.FromMinutes(5) }
        };
        // The factory receives the client-secret path through User and the account email through
        // Url.
        user.ExchangeSugarSyncSettings.ExchangeConnectionSettings = new ExchangeConnectionSettings { User = secret, Url = email };
        // The mail setting pulls Google Emails from the given folder into the CRM, and the
        // calendar setting pushes CRM Meetings to Appointments under the folder CRM.
        var mail = AddSetting(user, "mail", ExchangeSyncDirection.ToCrm, new ExchangeSyncTemplate { FromAdapter = "Google", FromModule = "Emails", ToModule = "Emails" }, folderPath);
        var calendar = AddSetting(user, "calendar", ExchangeSyncDirection.ToExchange, new ExchangeSyncTemplate { FromAdapter = "Crm", FromModule = "Meetings", ToModule = "Appointments" }, "CRM");
        var processor = new SyncProcessor { SyncSettings = user };
        var factory = new GoogleSugarCrmBackendFactory();

        string error;
        Console.WriteLine("TestExchangeConnection: " + factory.TestExchangeConnection(user.ExchangeSugarSyncSettings, out error) + " " + error);
        Console.WriteLine("TestExchangeUserConnection: " + factory.TestExchangeUserConnection(user, out error) + " " + error);
        var connector = factory.InitExchangeConnector(user) as GoogleConnector;
        Console.WriteLine("InitExchangeConnector: " + (connector != null && connector.IsConnected ? "connected as " + connector.UserEmail : "not connected"));
        // A connector that exists but isn't connected still goes on; only a null one stops here.
        if (connector == null) return 1;
        // The cast throws InvalidCastException if the factory returns another settings type.
        Console.WriteLine("GetExchangeConnectionSettingsForDisplay: " + ((GoogleConnectionSettings)factory.GetExchangeConnectionSettingsForDisplay(user.ExchangeSugarSyncSettings)).CertFilePath);

        var info = factory.ProcessorInit(processor);
        // Counts only the top-level elements of the merged definitions.
        Console.WriteLine("ProcessorInit: " + string.Join(", ", info.Files) + " (" + info.Definitions.Elements().Count() + " definitions)");
        foreach (var item in new[] { mail, calendar }) {
            // Reading Adapters["Google"] throws KeyNotFoundException unless the init registered an
            // adapter under that key.
            bool ok = factory.ProcessorInitExchangeAdapter(processor, item, item.GetTemplate());
            Console.WriteLine("ProcessorInitExchangeAdapter " + item.Id + ": " + ok + ", module " + connector.ModuleName + ", options " + string.Join(" ", processor.Adapters["Google"].AdapterOptions.Select(o => o.Key + "=" + o.Value)));
        }
        // Only the mail setting's folder is resolved; the next line fails with a null MailLabel.
        factory.ResolveExchangeFolder(mail);
        Console.WriteLine("ResolveExchangeFolder: " + connector.LabelQuery + " (label " + connector.MailLabel.Id + ")");

        var monitor = factory.CreateUserFolderMonitor(processor, user);
        Console.WriteLine("CreateUserFolderMonitor: " + monitor.GetType().Name + ", started " + monitor.StartMonitoring());
        // Two messages arrive, then the older one gets the monitored label
        var message = GmailService.Mailbox.AddMessage("INBOX");
        GmailService.Mailbox.AddMessage("INBOX");
        GmailService.Mailbox.AddLabels(message.Id, connector.MailLabel.Id);
        // Pulls are checked before CRM items, and the queue is printed afterwards with ItemId, or
        // FolderId when no item id was set.
        monitor.CheckPulls();
        monitor.CheckCrmItems();
        foreach (var pending in processor.PendingItemQueue) {
            Console.WriteLine("  pending: " + pending.Reason + " " + pending.SyncItemSetting.Id + " " + (pending.ItemId ?? pending.FolderId));
        }

        // The adapter's options are expected to include BatchSize from the override text,
        // otherwise the dictionary lookup on the next line throws.
        var adapter = (GoogleAdapter)factory.CreateExchangeAdapter(user.ExchangeSugarSyncSettings, "Emails", email, folderPath, "BatchSize=50");
        Console.WriteLine("CreateExchangeAdapter: root " + adapter.Connector.RootFolderPath.ToPath('/') + ", BatchSize=" + adapter.AdapterOptions["BatchSize"]);
        Console.WriteLine("IsDeleteExchangeItemsSupported: " + factory.IsDeleteExchangeItemsSupported());
        // Subscribing before the delete prints any status lines the adapter raises during it.
        adapter._OnStatus += Console.WriteLine;
        // False for moveToDeletedItems asks for a delete rather than a move.
        factory.DeleteExchangeItems("Emails", message.Id, "dump.txt", adapter, false);
        Console.WriteLine("DeleteExchangeItems: messages left " + GmailService.Mailbox.Messages.Count);
        factory.DeleteExchangeFolder(adapter);
        Console.WriteLine("DeleteExchangeFolder: labels left " + string.Join(", ", GmailService.Mailbox.Labels.Select(l => l.Name)));
        return 0;
    }

    static SyncItemSetting AddSetting(UserSyncSettings user, string id, ExchangeSyncDirection direction, ExchangeSyncTemplate template, string folderPath) {
        var setting = new SyncItemSetting { Id = id, Enabled = true, SyncDirection = direction, Template = template, UserSyncSettings = user };
        // The path is split on '/' with empty parts dropped, so "/a//b/" becomes a, b.
        setting.ExchangeFolder.Path.FromPath(folderPath, '/');
        // Adding it to AllSyncSettings lets the user's lookups find the setting.
        user.AllSyncSettings.Add(setting);
        return setting;
    }
}
