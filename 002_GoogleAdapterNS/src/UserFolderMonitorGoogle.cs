/*
 * Watches a user's Gmail account for messages that gain labels tied to registered folder monitors,
 * and queues them for synchronisation alongside a schedule of CRM sync items. StartMonitoring
 * builds the scheduled item list and registers label monitors for enabled to-CRM email or folder
 * settings. Unless pulling is off, it then adds one global pull subscription seeded from the
 * stored watermark. CheckPulls is called repeatedly: it reads Gmail history pages from that
 * watermark, hands label-added events to ProcessHistoryItems to enqueue pending items, and stores
 * the last history id as the new watermark. A failure in a pull restarts monitoring.
 */
using VALRABEX.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using GM.Sync.Settings;
using GM.Sync.ClientServer;
using GM.Sync.Processor;
using Google;
using Google.Apis.Gmail.v1.Data;
using GM.Sync;
using Message = Google.Apis.Gmail.v1.Data.Message;
using VALRABEX.Common.Builders;
using System.Net;

namespace GoogleAdapterNS {
  public class UserFolderMonitorGoogle : UserFolderMonitor {
    /// <summary>
    /// Holds subscriptions whose pull threw during one CheckPulls pass; it is cleared at the start
    /// of each pass and only checked for being non-empty.
    /// </summary>
    private PullSubscriptionList removeList = new PullSubscriptionList();

    public UserFolderMonitorGoogle() {
      Pulls = new PullSubscriptionList();
      CrmSyncItems = new ScheduledItemList();
      IsMonitorActive = false;
    }

    public GoogleConnector GoogleConnector {
      get {
        // Null when the user's active connection is not a GoogleConnector, so members that
        // dereference it would throw for such a user.
        return User.ActiveConnection as GoogleConnector;
      }
    }

    public override bool StartMonitoring() {
      try {
        StartMonitoringImpl();
        IsMonitorActive = true;

        if (GlobalOptions.SharedInstance.ExchangePullingMode != EAExchangePullingMode.NoPulling) {
          try {
            SubscribeToGoogleNotificationsImpl();
          } catch (Exception sex) {
            // In other pulling modes a subscription failure is swallowed after the start itself
            // succeeded, so IsMonitorActive stays true.
            if (GlobalOptions.SharedInstance.ExchangePullingMode == EAExchangePullingMode.SubscribeEvents) {
              if (GlobalOptions.VerboseSynchronizer)
                log.Debug("error: failed to subscribe Exchange events: " + User.ExchangeUserId, sex);
              else
                log.Debug("error: failed to subscribe Exchange events: " + User.ExchangeUserId + "/" + sex.Message);
              Client.NService.RegisterEvent(NotificationType.Error, User.ExchangeUserId + "/" + sex.Message);
            }
          }
        }

      } catch (Exception ex) {
        // Reached when StartMonitoringImpl throws; clearing the flag makes the next CheckPulls try
        // the start again.
        IsMonitorActive = false;
        if (GlobalOptions.VerboseSynchronizer)
          log.Debug("error: failed to start folder monitoring: " + User.ExchangeUserId, ex);
        else
          log.Debug("error: failed to start folder monitoring: " + User.ExchangeUserId + "/" + ex.Message);
      }

      return IsMonitorActive;
    }

    private void SubscribeToGoogleNotificationsImpl() {
      History = Processor.History[User];
      DateTime lastWatermark;
      // The key "Global " plus the settings id is also used as PullId, so CheckPulls writes back
      // to the same watermark record.
      string watermark = History.GetPullWatermark("Global " + User.ExchangeSugarSyncSettings.GetSyncSettingsId(), User.ExchangeUserId, out lastWatermark);

      Pulls.Add(new PullSubscriptionInfo() {
        PullId = "Global " + User.ExchangeSugarSyncSettings.GetSyncSettingsId(),
        Subscription = null,
        Watermark = watermark,
        Timestamp = lastWatermark
      });

    }

    public void StartMonitoringImpl() {

      History = Processor.History[User];
      // Cleared so that repeated starts rebuild the scheduled list instead of duplicating entries.
      CrmSyncItems.Clear();

      foreach (SyncItemSetting syncItem in User.AllSyncSettings) {
        if (!syncItem.Enabled) {
          log.Debug("Item disabled: " + syncItem.GetScope());
          continue;
        }

        DateTime lastUpdate = DateTime.MinValue;
        History.GetPullWatermark(syncItem.GetFollowScope(), User.ExchangeUserId, out lastUpdate);
        ScheduledItem item = new ScheduledItem() {
          SyncItem = syncItem,
          ScheduleSettings = User.ExchangeSugarSyncSettings.SugarSchedule,
          LastUpdate = lastUpdate,
        };
        // Every enabled setting gets a scheduled item whatever its direction; only label
        // registration below is restricted.
        CrmSyncItems.Add(item);

        // register folder monitoring -- for all modes!
        if (syncItem.SyncDirection != ExchangeSyncDirection.ToCrm) {
          // Only ToCrm settings reach label registration, so other directions are driven only by
          // the scheduled items.
          continue;
        }

        var fromModule = syncItem.GetTemplate().FromModule;
        // Accepts "Emails", any module ending in ".Emails", or "Folders"; for example "X.Emails"
        // passes and "Calls" is skipped.
        if (fromModule != "Emails" && !fromModule.EndsWith(".Emails") && fromModule != "Folders")
          continue;

        // The folder path is joined with '/' into a label name. The label's Id is what history
        // events list in LabelIds, which is how ProcessHistoryItems finds this monitor again.
        Label folder = this.GoogleConnector.EnsureMailLabel(syncItem.ExchangeFolder.Path.ToPath('/'));
        RegisterFolderMonitor(syncItem, folder.Id);
      }
    }

    /// <summary>
    /// Clears subscriptions only; registered folder monitors stay stored in History.
    /// </summary>
    public override void StopMonitoring() {
      Pulls.Clear();
      IsMonitorActive = false;
    }

    public void RegisterFolderMonitor(SyncItemSetting syncItem, string folder_id) {
      // An empty item id marks a whole-folder monitor, the only kind for which ProcessHistoryItems
      // looks up the paired CRM item.
      RegisterFolderMonitor(syncItem, folder_id, "");
    }
    public override void RegisterFolderMonitor(SyncItemSetting syncItem, string folder_id, string item_id) {
      History.RegisterFolderMonitor("Global", User.ExchangeUserId, folder_id, syncItem.GetFollowScope(), item_id);
    }

    public void UnregisterMonitor(string sugarUserId, string folder_id, string sync_id) {
      // sugarUserId is not used; deletion is keyed by the Exchange user id, folder id and sync id.
      History.DeleteFolderMonitor(User.ExchangeUserId, folder_id, sync_id);
    }

    public override void CheckPulls() {
      if (GlobalOptions.SharedInstance.ExchangePullingMode == EAExchangePullingMode.NoPulling) return;

      // Starts monitoring lazily; if the start fails, nothing is pulled this round.
      if (!IsMonitorActive && !StartMonitoring()) {
        log.Debug("Pulling is not started for " + User.ExchangeUserId);
        return;
      }

      removeList.Clear();

      List<History> events = new List<History>();

      foreach (PullSubscriptionInfo psi in Pulls) {

        var req = this.GoogleConnector.GmailSvc.Users.History.List("me");
        ulong h = 0;
        // The watermark is a Gmail history id in decimal text. For example, "12345" sets
        // StartHistoryId to 12345, while "0", empty or unparsable text falls through to seeding
        // below.
        if (!String.IsNullOrEmpty(psi.Watermark) && ulong.TryParse(psi.Watermark, out h) && h > 0) {
          req.StartHistoryId = h;
        }

        if (req.StartHistoryId == null) {
          // set startHistoryId to last known message
          var lastMessageReq = this.GoogleConnector.GmailSvc.Users.Messages.List("me");
          lastMessageReq.MaxResults = 1;
          // Seeds from the history id of the single message returned. If the mailbox lists none,
          // the history request is sent without a start id.
          ListMessagesResponse response = lastMessageReq.Execute();
          if (response.Messages != null && response.Messages.Count > 0) {
            string messageId = response.Messages[0].Id;
            Message message = this.GoogleConnector.GmailSvc.Users.Messages.Get("me", messageId).Execute();
            h = message.HistoryId.Value;
            req.StartHistoryId = h;
          }
        }


        try {
          // Follows NextPageToken until a page comes back without one, gathering every history
          // record into events.
          do {
            try {
              var res = req.Execute();
              if (res.History != null) {
                events.AddRange(res.History);
              }

              req.PageToken = res.NextPageToken;

            } catch (GoogleApiException gex) {
              // NotFound is treated as an expired start id. Resetting the watermark to "0" makes
              // the next pass reseed from a message. Errors caught here never reach the outer
              // catch, so they never cause a restart.
              if (gex.HttpStatusCode == HttpStatusCode.NotFound) {
                log.Debug("CheckPulls: NotFound - probably history ID has expired, resetting history id");
                psi.Watermark = "0";
                History.SetPullWatermark(psi.PullId, User.ExchangeUserId, "0", DateTime.Now);
              } else {
                log.Debug("Network error occurred reading history: " + gex.Message, gex);
              }
            } catch (Exception ex) {
              log.Debug("An error occurred reading history: " + ex.Message, ex);
            }
          } while (!String.IsNullOrEmpty(req.PageToken));

          if (events.Count > 0) {
            // ProcessHistoryItems leaves h at the id of the last event and returns true whenever
            // it completes. For example, events 101, 105 and 110 store watermark "110".
            if (ProcessHistoryItems(psi, events, ref h)) {
              History.SetPullWatermark(psi.PullId, User.ExchangeUserId, "" + h, DateTime.Now);
            }
            psi.Watermark = "" + h;
          }
        } catch (Exception ex) {
          log.Debug("Error pulling " + psi.PullId + "/" + User.ExchangeUserId, ex);
          // Only exceptions outside the page loop, such as from seeding or processing, land here;
          // any entry triggers a full restart after the loop.
          removeList.Add(psi);
        }
      }
      if (removeList.Count > 0) {
        // The restart clears Pulls, then rebuilds scheduled items and re-reads the stored
        // watermark into a fresh subscription.
        StopMonitoring();
        StartMonitoring();
      }
    }

    private bool ProcessHistoryItems(PullSubscriptionInfo psi, List<History> historyEvents, ref ulong historyId) {
      int ecount = 0;

      // Message ids already queued in this call. A message that matched no enabled monitor is not
      // recorded, so a later event for it is checked again.
      Dictionary<string, int> reportOnce = new Dictionary<string, int>();

      foreach (History historyEvent in historyEvents) {
        // Set for every event, including those without added labels, so the watermark also
        // advances past them.
        historyId = historyEvent.Id.Value;
        if (historyEvent.LabelsAdded == null) continue;

        foreach (HistoryLabelAdded proc in historyEvent.LabelsAdded) {
          ecount++;
          // Reports status every 1000 label-added records, duplicates included.
          if (ecount % 1000 == 0)
            Processor.OnStatus("Pulling: " + ecount + " events, last: " + proc.Message.InternalDate);
          if (GlobalOptions.VerboseEvents) log.Debug("Checking event: " + proc.ToString());

          if (reportOnce.ContainsKey(proc.Message.Id)) {
            if (GlobalOptions.VerboseEvents) log.Debug("Exchange: duplicate item id in pull: " + proc.Message.Id);
            continue;
          }

          psi.Timestamp = System.DateTime.Now;

          SQLiteHistoryAdapter.FoundFolderMoinitorList folder_ids = new SQLiteHistoryAdapter.FoundFolderMoinitorList();
          // Gathers monitors for every label on the message, so a message carrying two monitored
          // labels yields two entries.
          foreach (var l in proc.LabelIds) {
            SQLiteHistoryAdapter.FoundFolderMoinitorList folder_ids_aux = History.FindFolderMonitor(User.ExchangeUserId, l);
            folder_ids.AddRange(folder_ids_aux);
          }
          if (GlobalOptions.VerboseEvents)
            if (folder_ids.Count() == 0) {
              log.Debug("Exchange: folder monitor list is empty for " + User.ExchangeUserId);
            }

          foreach (SQLiteHistoryAdapter.FoundFolderMonitor r in folder_ids) {

            SyncItemSetting resolvedSyncItemSetting = User.FindSyncItemSetting(r.sync_id);

            if (resolvedSyncItemSetting != null && String.IsNullOrEmpty(r.item_id)) {
              // retrieve CrmItemId...
              DateTime lastModifiedLocal = DateTime.MinValue, lastModifiedExchange = DateTime.MinValue;
              string crmItemId = "";
              string crmModule = "";

              ExchangeSyncTemplate T = resolvedSyncItemSetting.GetTemplate();
              // When the template's source adapter is Google, FromModule is passed as the module
              // and ToModule as the id argument; otherwise the two are swapped.
              if (T.FromAdapter == "Google") {
                crmModule = T.FromModule;
                crmItemId = T.ToModule;
              } else {
                crmItemId = T.FromModule;
                crmModule = T.ToModule;
              }

              // have to use reverse relationship to find exact Sugar module we need
              var scope = resolvedSyncItemSetting.GetScope();
              crmItemId = History.FindPairTyped(proc.Message.Id, crmModule, scope,
                crmItemId,
                ref lastModifiedLocal, ref lastModifiedExchange);
              if (GlobalOptions.VerboseEvents)
                log.Debug("Exchange: corresponding CRM item found: " + crmItemId);
            }

            // A disabled setting is handled like an unresolved one: nothing is queued and the
            // message id is not marked.
            if (resolvedSyncItemSetting != null && resolvedSyncItemSetting.Enabled == false)
              resolvedSyncItemSetting = null;

            if (resolvedSyncItemSetting != null) {
              PendingItem pending = new PendingItem() {
                FolderId = r.folder_id,
                Reason = "Label Added",
                SyncItemSetting = resolvedSyncItemSetting,
                ItemId = proc.Message.Id,
                ParentItemId = r.item_id
              };
              Processor.PendingItemQueue.EnqueueUnique(pending);
              // Marking after enqueueing makes later label events for the same message in this
              // batch skip it.
              reportOnce[proc.Message.Id] = 1;

            } else if (GM.Sync.Settings.GlobalOptions.VerboseEvents)
              log.Debug("Exchange: resolvedSyncItemSetting not found for " + r.sync_id);
          }
        }
      }
      return true;
    }

    public override void CheckCrmItems() {

      foreach (ScheduledItem item in CrmSyncItems) {
        // Uses plain Enqueue, and the pending item carries no ItemId, so it stands for the whole
        // setting rather than one message.
        if (item.IsReady()) {
          item.LastUpdate = DateTime.Now;
          PendingItem pending = new PendingItem() {
            FolderId = item.SyncItem.FolderText,
            Reason = "Ready",
            SyncItemSetting = item.SyncItem,
          };
          Processor.PendingItemQueue.Enqueue(pending);
        }
      }

    }



    /// <summary>
    /// The logger is named after the declaring class.
    /// </summary>
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }

}
