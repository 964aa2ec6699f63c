using System;
using System.Linq;
using GM.Sync.ClientServer;
using GM.Sync.Processor;
using GM.Sync.Settings;
using Google.Apis.Gmail.v1;
using GoogleAdapterNS;
using Xunit;

public class MonitorTests {
    readonly UserSyncSettings user;
    readonly SyncItemSetting mail;
    readonly SyncProcessor processor = new SyncProcessor();
    readonly UserFolderMonitorGoogle monitor;

    public MonitorTests() {
        GlobalOptions.SharedInstance = new GlobalOptions();
        user = new UserSyncSettings {
            ExchangeUserId = Helpers.Email,
            ExchangeSugarSyncSettings = new ExchangeSugarSyncSettings { Id = "S1", SugarSchedule = TimeSpan.FromMinutes(5) }
        };
        // The connection is put straight on the user, so the monitor uses this connector without
        // the factory.
        user.activeMailServerConnection = Helpers.Connect();
        mail = Setting("mail", true, ExchangeSyncDirection.ToCrm, "Emails", "CRM", "Inbound");
        Setting("calendar", true, ExchangeSyncDirection.ToExchange, "Appointments", "CRM");
        Setting("off", false, ExchangeSyncDirection.ToCrm, "Emails", "Off");
        monitor = new UserFolderMonitorGoogle { User = user, Processor = processor };
    }

    SyncItemSetting Setting(string id, bool enabled, ExchangeSyncDirection direction, string module, params string[] path) {
        var setting = new SyncItemSetting {
            Id = id, Enabled = enabled, SyncDirection = direction,
            Template = new ExchangeSyncTemplate { FromAdapter = "Google", FromModule = module, ToModule = module }
        };
        setting.ExchangeFolder.Path.AddRange(path);
        user.AllSyncSettings.Add(setting);
        return setting;
    }

    /// <summary>
    /// The label exists only once StartMonitoring has created it. Called earlier, Single throws,
    /// because a reset mailbox holds only INBOX.
    /// </summary>
    string MonitoredLabel() {
        return GmailService.Mailbox.Labels.Single(l => l.Name == "CRM/Inbound").Id;
    }

    [Fact]
    public void StartSchedulesEnabledItemsAndWatchesMailLabel() {
        // The pull id is "Global " plus the sync settings id "S1". Only the two enabled items are
        // scheduled, the disabled item's Off label is never created, and the single pull resumes
        // from the stored "1234".
        processor.History[user].SetPullWatermark("Global S1", Helpers.Email, "1234", DateTime.Now);
        Assert.True(monitor.StartMonitoring());
        Assert.True(monitor.IsMonitorActive);
        Assert.Equal(new[] { "mail", "calendar" }, monitor.CrmSyncItems.Select(i => i.SyncItem.Id));
        Assert.Equal("mail.follow", Assert.Single(processor.History[user].FindFolderMonitor(Helpers.Email, MonitoredLabel())).sync_id);
        Assert.DoesNotContain(GmailService.Mailbox.Labels, l => l.Name.StartsWith("Off"));
        var pull = Assert.Single(monitor.Pulls);
        Assert.Equal("Global S1", pull.PullId);
        Assert.Equal("1234", pull.Watermark);

        monitor.StopMonitoring();
        Assert.Empty(monitor.Pulls);
        Assert.False(monitor.IsMonitorActive);
    }

    [Fact]
    public void PullQueuesMessagesGivenTheMonitoredLabel() {
        // A fresh mailbox records history 1001 and 1002 for these two messages. Adding the
        // monitored label writes record 1003 and sets older.HistoryId to 1003. The pull queues
        // that one item, and the watermark becomes "1003". The second pull finds nothing new.
        var older = GmailService.Mailbox.AddMessage("INBOX");
        GmailService.Mailbox.AddMessage("INBOX");
        monitor.StartMonitoring();
        GmailService.Mailbox.AddLabels(older.Id, MonitoredLabel());

        monitor.CheckPulls();
        var pending = Assert.Single(processor.PendingItemQueue);
        Assert.Equal("Label Added", pending.Reason);
        Assert.Equal(older.Id, pending.ItemId);
        Assert.Same(mail, pending.SyncItemSetting);
        DateTime time;
        Assert.Equal("" + older.HistoryId, processor.History[user].GetPullWatermark("Global S1", Helpers.Email, out time));

        monitor.CheckPulls();
        Assert.Single(processor.PendingItemQueue);
    }

    [Fact]
    public void PullResetsWatermarkTheMailboxNeverGave() {
        // The history id "99999" was never recorded, so listing from it fails with not-found. The
        // monitor stays active and stores "0" both in history and on the pull.
        processor.History[user].SetPullWatermark("Global S1", Helpers.Email, "99999", DateTime.Now);
        GmailService.Mailbox.AddMessage("INBOX");
        monitor.CheckPulls();
        Assert.True(monitor.IsMonitorActive);
        DateTime time;
        Assert.Equal("0", processor.History[user].GetPullWatermark("Global S1", Helpers.Email, out time));
        Assert.Equal("0", monitor.Pulls[0].Watermark);
    }

    [Fact]
    public void NoPullingModeNeitherStartsNorPulls() {
        // With pulling off, CheckPulls does not activate the monitor, and StartMonitoring still
        // succeeds but creates no pull.
        GlobalOptions.SharedInstance.ExchangePullingMode = EAExchangePullingMode.NoPulling;
        monitor.CheckPulls();
        Assert.False(monitor.IsMonitorActive);
        Assert.True(monitor.StartMonitoring());
        Assert.Empty(monitor.Pulls);
    }

    [Fact]
    public void UnregisteredOrDisabledSettingsQueueNothing() {
        var message = GmailService.Mailbox.AddMessage("INBOX");
        processor.History[user].SetPullWatermark("Global S1", Helpers.Email, "" + message.HistoryId, DateTime.Now);
        monitor.StartMonitoring();
        // The watermark sits at the message's own history record. Each AddLabels below writes a
        // newer record, and only the last one, made while the item is registered and enabled, is
        // queued.
        monitor.UnregisterMonitor("crm-user", MonitoredLabel(), mail.GetFollowScope());
        GmailService.Mailbox.AddLabels(message.Id, MonitoredLabel());
        monitor.CheckPulls();
        Assert.Empty(processor.PendingItemQueue);

        monitor.RegisterFolderMonitor(mail, MonitoredLabel());
        mail.Enabled = false;
        GmailService.Mailbox.AddLabels(message.Id, MonitoredLabel());
        monitor.CheckPulls();
        Assert.Empty(processor.PendingItemQueue);

        mail.Enabled = true;
        GmailService.Mailbox.AddLabels(message.Id, MonitoredLabel());
        monitor.CheckPulls();
        Assert.Single(processor.PendingItemQueue);
    }

    [Fact]
    public void StartFailuresAreReported() {
        // Without an active connection, start fails outright.
        user.activeMailServerConnection = null;
        Assert.False(monitor.StartMonitoring());
        Assert.False(monitor.IsMonitorActive);

        // Subscribing fails without the user's sync settings id
        user.AllSyncSettings.Clear();
        user.ExchangeSugarSyncSettings = null;
        Client.NService.Events.Clear();
        // Start still succeeds, but no pull is made. The failure is reported as one event that
        // begins with the user's email.
        Assert.True(monitor.StartMonitoring());
        Assert.Empty(monitor.Pulls);
        Assert.StartsWith("Error: " + Helpers.Email + "/", Assert.Single(Client.NService.Events));
    }

    [Fact]
    public void CrmItemsQueueWhenDue() {
        // The calendar item's follow watermark is stored as just updated.
        processor.History[user].SetPullWatermark("calendar.follow", Helpers.Email, "", DateTime.Now);
        monitor.StartMonitoring();
        // restarted, as after a failed pull
        monitor.StopMonitoring();
        monitor.StartMonitoring();
        monitor.CheckCrmItems();
        // The queued item carries the mail item's folder, and that item's LastUpdate is set to
        // now. With SugarSchedule at five minutes, the immediate second check queues nothing more.
        var pending = Assert.Single(processor.PendingItemQueue);
        Assert.Equal("Ready", pending.Reason);
        Assert.Equal("CRM/Inbound", pending.FolderId);
        Assert.True(monitor.CrmSyncItems[0].LastUpdate > DateTime.Now.AddMinutes(-1));

        monitor.CheckCrmItems();
        Assert.Single(processor.PendingItemQueue);
    }
}
