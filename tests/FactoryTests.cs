using System;
using System.IO;
using System.Linq;
using GM.Sync.Processor;
using GM.Sync.Settings;
using Google.Apis.Calendar.v3;
using Google.Apis.Gmail.v1;
using Google.Apis.Tasks.v1;
using Google.Contacts;
using GoogleAdapterNS;
using GoogleSugarFactory;
using VALRABEX.Common.Sync;
using Xunit;

public class FactoryTests {
    readonly GoogleSugarCrmBackendFactory factory = new GoogleSugarCrmBackendFactory();
    readonly UserSyncSettings user;
    readonly SyncItemSetting mail, calendar;
    readonly SyncProcessor processor = new SyncProcessor();

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. The stores are
    /// reset and the data path is made unique, so mailbox contents and files that one test writes
    /// cannot reach another.
    /// </summary>
    public FactoryTests() {
        Helpers.ResetAccount();
        GlobalOptions.SharedInstance = new GlobalOptions { SyncDataPath = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid()) };
        // The user's Exchange id is the mailbox email, and the sync settings id "S1" is what the
        // factory's settings carry.
        user = new UserSyncSettings { ExchangeUserId = Helpers.Email, SugarUserId = "crm-1", ExchangeSugarSyncSettings = new ExchangeSugarSyncSettings { Id = "S1" } };
        user.ExchangeSugarSyncSettings.ExchangeConnectionSettings = Helpers.Settings(Helpers.Secret);
        // The mail item reads from Google into CRM on the label path CRM/Inbound. The calendar
        // item goes from CRM Meetings to Google Appointments in a calendar named Work.
        mail = Setting(new ExchangeSyncTemplate { FromAdapter = "Google", FromModule = "Emails", ToModule = "Emails" }, "CRM", "Inbound");
        calendar = Setting(new ExchangeSyncTemplate { FromAdapter = "Crm", FromModule = "Meetings", ToModule = "Appointments" }, "Work");
        processor.SyncSettings = user;
    }

    /// <summary>
    /// The item's Id is taken from the template's ToModule, so the two items here get the ids
    /// "Emails" and "Appointments". Items are appended to AllSyncSettings in call order.
    /// </summary>
    SyncItemSetting Setting(ExchangeSyncTemplate template, params string[] path) {
        var setting = new SyncItemSetting { Id = template.ToModule, Enabled = true, UserSyncSettings = user, Template = template };
        setting.ExchangeFolder.Path.AddRange(path);
        user.AllSyncSettings.Add(setting);
        return setting;
    }

    /// <summary>
    /// User holds the key file path, as the write-through test in GoogleConnectorTests shows. A
    /// relative path that does not exist makes every later connect fail with an error that names
    /// the file.
    /// </summary>
    void BreakKey() {
        user.ExchangeSugarSyncSettings.ExchangeConnectionSettings.User = "missing.json";
    }

    [Fact]
    public void TestsConnections() {
        string error;
        // On success the settings-level check reports "Success" but the user-level check reports
        // an empty string. After BreakKey, both messages contain the missing file's name.
        Assert.True(factory.TestExchangeConnection(user.ExchangeSugarSyncSettings, out error));
        Assert.Equal("Success", error);
        Assert.True(factory.TestExchangeUserConnection(user, out error));
        Assert.Equal("", error);

        BreakKey();
        Assert.False(factory.TestExchangeConnection(user.ExchangeSugarSyncSettings, out error));
        Assert.Contains("missing.json", error);
        Assert.False(factory.TestExchangeUserConnection(user, out error));
        Assert.Contains("missing.json", error);
    }

    [Fact]
    public void InitExchangeConnectorKeepsEarlierOnFailure() {
        // The connector is kept on the user as ActiveConnection. After BreakKey the same object
        // comes back, so a failed re-init does not replace a working connection.
        var connector = Assert.IsType<GoogleConnector>(factory.InitExchangeConnector(user));
        Assert.True(connector.IsConnected);
        Assert.Same(connector, user.ActiveConnection);
        BreakKey();
        Assert.Same(connector, factory.InitExchangeConnector(user));
    }

    [Fact]
    public void CreatesAdapterOnRootFolder() {
        // The leading slash is dropped and the path is split into segments. The label query quotes
        // the segments joined with "/". The option string splits on ";" and "=", so "Mode" arrives
        // without its leading space. With a broken key the factory returns null instead of
        // throwing.
        var adapter = Assert.IsType<GoogleAdapter>(factory.CreateExchangeAdapter(user.ExchangeSugarSyncSettings, "Emails", Helpers.Email, "/CRM/Inbound", "Batch=10; Mode=fast"));
        Assert.Equal(new[] { "CRM", "Inbound" }, adapter.Connector.RootFolderPath);
        Assert.Equal("label:\"CRM/Inbound\"", adapter.Connector.LabelQuery);
        Assert.Equal("10", adapter.AdapterOptions["Batch"]);
        Assert.Equal("fast", adapter.AdapterOptions["Mode"]);
        BreakKey();
        Assert.Null(factory.CreateExchangeAdapter(user.ExchangeSugarSyncSettings, "Emails", Helpers.Email, "CRM", ""));
    }

    [Fact]
    public void ProcessorInitLoadsConversionInfoAndRegistersRepository() {
        // A user conversion file adds a Notes module. ProcessorInit runs twice, and the expected
        // list still holds Notes only once, after the four built-in modules. The repository
        // registrations and the single rule namespace and alias are likewise expected not to
        // double.
        var userDefs = user.ResolveDataItemPath("syncdefs");
        Directory.CreateDirectory(userDefs);
        File.WriteAllText(Path.Combine(userDefs, "GoogleConversionInfo.user.xml"), "<ConversionInfo><Module google=\"Notes\" crm=\"Notes\" /></ConversionInfo>");

        factory.ProcessorInit(processor);
        var info = factory.ProcessorInit(processor);
        Assert.Equal(new[] { "Emails", "Appointments", "Contacts", "Tasks", "Notes" }, info.Definitions.Elements("Module").Select(m => (string)m.Attribute("google")));
        Assert.Equal("Google", RepositoryInfo.knownRepositories["Google"].Name);
        Assert.Equal(factory.Id, RepositoryInfo.knownRepositories[factory.Id].Name);
        Assert.Equal(new[] { "GM.Sync" }, ExpressionEngine.RuleNamespaces);
        Assert.Single(ExpressionEngine.RuleNamespaceAliases);
        Assert.True(factory.FastSyncReady);
    }

    [Fact]
    public void ProcessorInitExchangeAdapterSharesOneConnectedAdapter() {
        // Disconnecting first forces ProcessorInitExchangeAdapter to reconnect. The test then
        // expects the connection back, GlobalOptions marked modified, and the adapter stored under
        // "Google" with the local time zone id and the user's SugarUserId as options.
        var connector = (GoogleConnector)factory.InitExchangeConnector(user);
        connector.Disconnect();
        Assert.True(factory.ProcessorInitExchangeAdapter(processor, mail, mail.Template));
        var adapter = Assert.IsType<GoogleAdapter>(processor.Adapters["Google"]);
        Assert.True(connector.IsConnected);
        Assert.True(GlobalOptions.SharedInstance.Modified);
        Assert.Equal("Emails", connector.ModuleName);
        Assert.Equal(TimeZoneInfo.Local.Id, adapter.AdapterOptions["TimeZoneCode"]);
        Assert.Equal("crm-1", adapter.AdapterOptions["Crm.User"]);
        Assert.Equal("$statusConnectingExchange", processor.Statuses.Single());

        // The calendar item reuses the same adapter, and the connector switches to Appointments.
        // After ResetAccount no calendar existed, so the Single lookup shows that the Work
        // calendar was created exactly once.
        Assert.True(factory.ProcessorInitExchangeAdapter(processor, calendar, calendar.Template));
        Assert.Same(adapter, processor.Adapters["Google"]);
        Assert.Equal("Appointments", connector.ModuleName);
        Assert.Equal(CalendarService.Account.Calendars.Single(c => c.Summary == "Work").Id, connector.LastCalendarId);

        // A connector that can't connect again fails the item
        BreakKey();
        // The key is broken both in fresh connection settings and in P12CertificatePath, and the
        // connector is disconnected. The next init must therefore connect with the missing file,
        // and the item fails.
        connector.ConnectionSettings = new GoogleConnectionSettings(user.ExchangeSugarSyncSettings.ExchangeConnectionSettings);
        connector.P12CertificatePath = "missing.json";
        connector.Disconnect();
        Assert.False(factory.ProcessorInitExchangeAdapter(processor, mail, mail.Template));
    }

    [Fact]
    public void ResolvesFolderAndCreatesMonitorAndDisplaySettings() {
        // ResolveExchangeFolder works through the user's active connector made here. It gives that
        // connector the mail label and marks the item initialized.
        var connector = (GoogleConnector)factory.InitExchangeConnector(user);
        factory.ResolveExchangeFolder(mail);
        Assert.Equal("CRM/Inbound", connector.MailLabel.Name);
        Assert.True(mail.Initialized);

        var monitor = Assert.IsType<UserFolderMonitorGoogle>(factory.CreateUserFolderMonitor(processor, user));
        Assert.Same(connector, monitor.GoogleConnector);
        Assert.Same(processor, monitor.Processor);
        // The display settings wrap the stored connection settings, so CertFilePath shows the key
        // file path held in User.
        Assert.Equal(Helpers.Secret, Assert.IsType<GoogleConnectionSettings>(factory.GetExchangeConnectionSettingsForDisplay(user.ExchangeSugarSyncSettings)).CertFilePath);
        Assert.True(factory.IsDeleteExchangeItemsSupported());
    }

    [Fact]
    public void DeletesItemsAndRootFolder() {
        // This path has no leading slash, unlike the one in CreatesAdapterOnRootFolder. The status
        // text arrives through the adapter's _OnStatus event.
        var adapter = (GoogleAdapter)factory.CreateExchangeAdapter(user.ExchangeSugarSyncSettings, "Emails", Helpers.Email, "CRM/Inbound", "");
        var status = "";
        adapter._OnStatus += s => status = s;
        var message = GmailService.Mailbox.AddMessage("INBOX");
        factory.DeleteExchangeItems("Emails", message.Id, "dump.txt", adapter, false);
        Assert.Empty(GmailService.Mailbox.Messages);
        Assert.Equal("Deleted Emails item " + message.Id, status);

        // Calendar events are kept per calendar id, so the root folder is set to "primary" first.
        // The delete then targets that calendar's event list.
        adapter.Connector.SetRootFolderByPath("Appointments", Helpers.Path_("primary"));
        CalendarService.Account.Events["primary"] = new[] { new Google.Apis.Calendar.v3.Data.Event { Id = "e1" } }.ToList();
        factory.DeleteExchangeItems("Appointments", "e1", "dump.txt", adapter, false);
        Assert.Empty(CalendarService.Account.Events["primary"]);

        ContactsRequest.Account.Contacts.Add(new Contact { Id = "c1" });
        // Contacts are deleted by id from the single account store, without choosing a group
        // first.
        factory.DeleteExchangeItems("Contacts", "c1", "dump.txt", adapter, false);
        Assert.Empty(ContactsRequest.Account.Contacts);

        // Tasks are likewise kept per list id, so the root is set to the @default list before the
        // delete.
        adapter.Connector.SetRootFolderByPath("Tasks", Helpers.Path_("@default"));
        TasksService.Account.Tasks["@default"] = new[] { new Google.Apis.Tasks.v1.Data.Task { Id = "t1" } }.ToList();
        factory.DeleteExchangeItems("Tasks", "t1", "dump.txt", adapter, false);
        Assert.Empty(TasksService.Account.Tasks["@default"]);

        // Only the leaf label CRM/Inbound is removed. Its parent label CRM, which was created
        // along with it, stays.
        factory.DeleteExchangeFolder(adapter);
        Assert.DoesNotContain(GmailService.Mailbox.Labels, l => l.Name == "CRM/Inbound");
        Assert.Contains(GmailService.Mailbox.Labels, l => l.Name == "CRM");
    }
}
