using System.ComponentModel;
using System.Linq;
using GM.Sync.Settings;
using Google;
using Google.Apis.Calendar.v3;
using Google.Apis.Gmail.v1;
using Google.Apis.Tasks.v1;
using Google.Contacts;
using GoogleAdapterNS;
using Xunit;

public class GoogleConnectorTests {
    [Fact]
    public void SettingsShowInPropertyGridAndWriteThrough() {
        var exchange = new ExchangeConnectionSettings();
        var settings = new GoogleConnectionSettings(exchange);
        // TypeDescriptor returns the attribute-driven names and descriptions that a PropertyGrid
        // shows.
        var props = TypeDescriptor.GetProperties(settings);
        var key = props["CertFilePath"];
        Assert.Equal("Account Key", key.DisplayName);
        Assert.Equal("Service account public/private key file in p12 format", key.Description);
        Assert.Equal("Service Account", props["GoogleServiceAccountEmail"].DisplayName);
        Assert.Equal("Service account email", props["GoogleServiceAccountEmail"].Description);

        // Setting values through the descriptors lands in the wrapped object: CertFilePath goes to
        // User, and GoogleServiceAccountEmail goes to Url. The wrapper therefore keeps no separate
        // copy.
        key.SetValue(settings, "key.p12");
        props["GoogleServiceAccountEmail"].SetValue(settings, "svc@example.com");
        Assert.Equal("key.p12", exchange.User);
        Assert.Equal("svc@example.com", exchange.Url);
    }

    [Fact]
    public void ConnectsWithClientSecretAndDisconnects() {
        var connector = Helpers.Connect();
        Assert.True(connector.IsConnected);
        Assert.NotNull(connector.GmailSvc);
        Assert.NotNull(connector.CalendarSvc);
        Assert.NotNull(connector.TasksSvc);
        Assert.Equal("stand-in-access-token", connector.ContactSvc.Settings.AccessToken);
        connector.Disconnect();
        Assert.False(connector.IsConnected);

        // A .json key file selects the client-secret flow whatever the user email
        var settings = new GoogleConnectionSettings(Helpers.Settings(Helpers.Secret));
        // The constructor takes the service account email, the key path and the user email, in the
        // order that Helpers.Connect uses.
        Assert.True(new GoogleConnector(Helpers.Email, Helpers.Secret, "other@example.com").InitConnection(settings));
    }

    [Fact]
    public void ConnectFailuresLeaveLastError() {
        // The path is absolute but names a file that does not exist. The test expects LastError to
        // contain the file name.
        var missing = new GoogleConnectionSettings(Helpers.Settings(Helpers.Root + "/missing.json"));
        var connector = new GoogleConnector(Helpers.Email, missing.CertFilePath, Helpers.Email);
        Assert.False(connector.InitConnection(missing));
        Assert.False(connector.IsConnected);
        Assert.Contains("missing.json", connector.LastError);

        // A p12 key asks Google's token server, which this machine can't reach
        var p12 = new GoogleConnectionSettings(new ExchangeConnectionSettings { User = Helpers.P12, Url = "svc@example.iam.gserviceaccount.com" });
        // The failure only has to leave some message, since its wording depends on the network
        // error.
        connector = new GoogleConnector(p12.GoogleServiceAccountEmail, p12.CertFilePath, Helpers.Email);
        Assert.False(connector.InitConnection(p12));
        Assert.False(connector.IsConnected);
        Assert.NotEmpty(connector.LastError);
    }

    [Fact]
    public void MailRootFolderCreatesLabelsOnce() {
        var connector = Helpers.Connect();
        // Both segments become labels, the parent first, after the built-in INBOX. LabelIds lists
        // the two new ids in that order, which is why INBOX is skipped in the comparison.
        Assert.True(connector.SetRootFolderByPath("Emails", Helpers.Path_("CRM", "Inbound")));
        var labels = GmailService.Mailbox.Labels.Select(l => l.Name).ToList();
        Assert.Equal(new[] { "INBOX", "CRM", "CRM/Inbound" }, labels);
        Assert.Equal("label:\"CRM/Inbound\"", connector.LabelQuery);
        Assert.Equal(GmailService.Mailbox.Labels.Skip(1).Select(l => l.Id), connector.LabelIds);
        Assert.Equal("CRM/Inbound", connector.GetMailLabelById(connector.MailLabel.Id).Name);

        // Names padded with spaces and in another case match the existing labels, so no third
        // label is made. "inbox" resolves to the system INBOX label.
        connector.SetRootFolderByPath("Emails.Sent", Helpers.Path_(" crm", "INBOUND "));
        Assert.Equal(3, GmailService.Mailbox.Labels.Count);
        Assert.Equal("INBOX", connector.EnsureMailLabel("inbox").Id);

        connector.DeleteRootLabel();
        Assert.Equal(new[] { "INBOX", "CRM" }, GmailService.Mailbox.Labels.Select(l => l.Name));
        Assert.Throws<GoogleApiException>(() => connector.GetMailLabelById("nope"));
    }

    [Fact]
    public void OtherModulesFindOrCreateTheirContainers() {
        var connector = Helpers.Connect();
        // These containers are seeded so that a lookup by name has something to find, apart from
        // the ones that must be created.
        CalendarService.Account.Calendars.Add(new Google.Apis.Calendar.v3.Data.Calendar { Id = "work-id", Summary = "Work" });
        TasksService.Account.TaskLists.Add(new Google.Apis.Tasks.v1.Data.TaskList { Id = "todo-id", Title = "Todo" });
        ContactsRequest.Account.Groups.Add(new Group { Id = "friends-id", Title = "System Group: Friends", SystemGroup = "Friends" });

        // "primary" is taken as a calendar id as it stands. "Work" is matched by the calendar's
        // Summary, and "CRM" is created because no calendar has that name.
        connector.SetRootFolderByPath("Appointments", Helpers.Path_("primary"));
        Assert.Equal("primary", connector.LastCalendarId);
        connector.EnsureLabel("Appointments", "Work");
        Assert.Equal("work-id", connector.LastCalendarId);
        connector.EnsureLabel("Appointments", "CRM");
        Assert.Equal(connector.LastCalendarId, CalendarService.Account.Calendars.Single(c => c.Summary == "CRM").Id);

        // "default" gives an empty group id. "Friends" matches the group's SystemGroup, not its
        // title, which reads "System Group: Friends".
        connector.EnsureLabel("Contacts", "default");
        Assert.Equal("", connector.LastGroupId);
        connector.EnsureLabel("Contacts", "Friends");
        Assert.Equal("friends-id", connector.LastGroupId);
        connector.EnsureLabel("Contacts", "CRM");
        Assert.Equal(connector.LastGroupId, ContactsRequest.Account.Groups.Single(g => g.Title == "CRM").Id);

        connector.EnsureLabel("Tasks", "@default");
        Assert.Equal("@default", connector.LastTaskListId);
        connector.EnsureLabel("Tasks", "Todo");
        Assert.Equal("todo-id", connector.LastTaskListId);
        connector.LastTaskListId = null;
        connector.EnsureLabel("Tasks", "todo-id");
        Assert.Equal("todo-id", connector.LastTaskListId);
        connector.EnsureLabel("Tasks", "CRM");
        Assert.Equal(2, TasksService.Account.TaskLists.Count);

        // No container kind is handled for Notes, so the call reports false.
        Assert.False(connector.EnsureLabel("Notes", "CRM"));
    }
}
