using System;
using System.IO;
using GM.Sync;
using GM.Sync.Settings;
using Google.Apis.Calendar.v3;
using Google.Apis.Gmail.v1;
using Google.Apis.Tasks.v1;
using Google.Contacts;
using GoogleAdapterNS;

// The Google stand-ins keep one account in static stores
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Helpers {
    public const string Email = "sync.user@example.com";
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
    public static readonly string Secret = Path.Combine(Root, "stubs/google-account/client_secret.json");
    public static readonly string P12 = Path.Combine(Root, "tests/data/service-account.p12");

    /// <summary>
    /// Each store is replaced, not cleared. A service built earlier keeps the store it captured, as
    /// GmailService does in its constructor.
    /// </summary>
    public static void ResetAccount() {
        GmailService.Mailbox = new GmailMailbox();
        CalendarService.Account = new CalendarAccount();
        TasksService.Account = new TasksAccount();
        ContactsRequest.Account = new ContactsAccount();
    }

    /// <summary>
    /// User holds the key file and Url the email, the two fields that GoogleConnectionSettings
    /// exposes as CertFilePath and GoogleServiceAccountEmail.
    /// </summary>
    public static ExchangeConnectionSettings Settings(string keyFile) {
        return new ExchangeConnectionSettings { User = keyFile, Url = Email };
    }

    /// <summary>
    /// The stores are reset before connecting, so the new services bind to the new stores. A failed
    /// connect throws with LastError, so a broken setup shows its cause.
    /// </summary>
    public static GoogleConnector Connect() {
        ResetAccount();
        var settings = new GoogleConnectionSettings(Settings(Secret));
        var connector = new GoogleConnector(settings.GoogleServiceAccountEmail, settings.CertFilePath, Email);
        if (!connector.InitConnection(settings)) throw new Exception(connector.LastError);
        return connector;
    }

    public static StringList Path_(params string[] names) {
        var list = new StringList();
        list.AddRange(names);
        return list;
    }
}
