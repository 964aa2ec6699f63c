// Stand-in for the sync engine's history store: kept in memory instead of SQLite.
using System;
using System.Collections.Generic;

namespace VALRABEX.Common.Utils {
  public class SQLiteHistoryAdapter {
    public class FoundFolderMonitor {
      public string folder_id;
      public string sync_id;
      public string item_id;
      public string user;
    }

    public class FoundFolderMoinitorList : List<FoundFolderMonitor> { }

    readonly Dictionary<string, Tuple<string, DateTime>> watermarks = new Dictionary<string, Tuple<string, DateTime>>();
    readonly FoundFolderMoinitorList monitors = new FoundFolderMoinitorList();

    // Paired item ids by scope and item id, written by the engine's sync runs
    public Dictionary<string, string> Pairs { get; } = new Dictionary<string, string>();

    public string GetPullWatermark(string key, string user, out DateTime time) {
      Tuple<string, DateTime> mark;
      if (!watermarks.TryGetValue(key + "|" + user, out mark)) {
        mark = Tuple.Create("", DateTime.MinValue);
      }
      time = mark.Item2;
      return mark.Item1;
    }

    public void SetPullWatermark(string key, string user, string watermark, DateTime time) {
      watermarks[key + "|" + user] = Tuple.Create(watermark, time);
    }

    public void RegisterFolderMonitor(string scope, string user, string folder_id, string sync_id, string item_id) {
      DeleteFolderMonitor(user, folder_id, sync_id);
      monitors.Add(new FoundFolderMonitor { user = user, folder_id = folder_id, sync_id = sync_id, item_id = item_id });
    }

    public void DeleteFolderMonitor(string user, string folder_id, string sync_id) {
      monitors.RemoveAll(m => m.user == user && m.folder_id == folder_id && m.sync_id == sync_id);
    }

    public FoundFolderMoinitorList FindFolderMonitor(string user, string folder_id) {
      var found = new FoundFolderMoinitorList();
      found.AddRange(monitors.FindAll(m => m.user == user && m.folder_id == folder_id));
      return found;
    }

    // The CRM item paired with the mail item in this scope; empty when none
    public string FindPairTyped(string itemId, string module, string scope, string crmModule, ref DateTime lastModifiedLocal, ref DateTime lastModifiedExchange) {
      string pair;
      return Pairs.TryGetValue(scope + "|" + itemId, out pair) ? pair : "";
    }
  }
}
