// Stand-in for the sync engine that loads the parts (processing side): in memory, with only the
// members the parts use.
using System;
using System.Collections.Generic;
using System.Linq;
using GM.Sync.Settings;
using VALRABEX.Common.Builders;
using VALRABEX.Common.Sync;
using VALRABEX.Common.Utils;

namespace GM.Sync.Processor {
  // An item that the processor is to sync
  public class PendingItem {
    public string FolderId { get; set; }
    public string Reason { get; set; }
    public SyncItemSetting SyncItemSetting { get; set; }
    public string ItemId { get; set; }
    public string ParentItemId { get; set; }
  }

  public class PullSubscriptionInfo {
    public string PullId { get; set; }
    public object Subscription { get; set; }
    public string Watermark { get; set; }
    public DateTime Timestamp { get; set; }
  }

  public class PullSubscriptionList : List<PullSubscriptionInfo> { }

  public class SyncProcessor {
    public class HistoryStores {
      readonly Dictionary<UserSyncSettings, SQLiteHistoryAdapter> stores = new Dictionary<UserSyncSettings, SQLiteHistoryAdapter>();

      // One history store per user
      public SQLiteHistoryAdapter this[UserSyncSettings user] {
        get {
          SQLiteHistoryAdapter history;
          if (!stores.TryGetValue(user, out history)) {
            stores[user] = history = new SQLiteHistoryAdapter();
          }
          return history;
        }
      }
    }

    public class PendingQueue : Queue<PendingItem> {
      // Skips an item already queued for the same folder and setting
      public void EnqueueUnique(PendingItem item) {
        if (!this.Any(p => p.ItemId == item.ItemId && p.FolderId == item.FolderId && p.SyncItemSetting == item.SyncItemSetting)) {
          Enqueue(item);
        }
      }
    }

    public UserSyncSettings SyncSettings { get; set; }
    public Dictionary<string, SynchAdapter> Adapters { get; } = new Dictionary<string, SynchAdapter>();
    public HistoryStores History { get; } = new HistoryStores();
    public PendingQueue PendingItemQueue { get; } = new PendingQueue();
    public List<string> Statuses { get; } = new List<string>();

    public void OnStatus(string text) {
      Statuses.Add(text);
    }

    // Puts the item's replacement values into the adapter's options
    public void SetOptions(SynchAdapter adapter, SyncItemSetting item, Dictionary<string, string> replacements) {
      foreach (var pair in replacements) {
        adapter.AdapterOptions[pair.Key] = pair.Value;
      }
    }
  }

  // Watches one user's folders and queues what changed
  public abstract class UserFolderMonitor {
    public UserSyncSettings User { get; set; }
    public SyncProcessor Processor { get; set; }
    public SQLiteHistoryAdapter History { get; set; }
    public PullSubscriptionList Pulls { get; set; }
    public ScheduledItemList CrmSyncItems { get; set; }
    public bool IsMonitorActive { get; set; }

    public abstract bool StartMonitoring();
    public abstract void StopMonitoring();
    public abstract void RegisterFolderMonitor(SyncItemSetting syncItem, string folder_id, string item_id);
    public abstract void CheckPulls();
    public abstract void CheckCrmItems();
  }
}

namespace GM.Sync.ClientServer {
  public enum NotificationType { Info, Warning, Error }

  // The engine's notification service
  public class Client {
    public static Client NService = new Client();

    public List<string> Events { get; } = new List<string>();

    public void RegisterEvent(NotificationType type, string text) {
      Events.Add(type + ": " + text);
    }
  }
}

namespace VALRABEX.Common.Builders {
  // A sync setting whose CRM side is due at the schedule's interval
  public class ScheduledItem {
    public SyncItemSetting SyncItem { get; set; }
    public TimeSpan ScheduleSettings { get; set; }
    public DateTime LastUpdate { get; set; }

    public bool IsReady() {
      return DateTime.Now - LastUpdate >= ScheduleSettings;
    }
  }

  public class ScheduledItemList : List<ScheduledItem> { }
}
