// Stand-in for the sync engine that loads the parts (settings side): plain in-memory settings
// with only the members the parts use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace GM.Sync {
  // A folder path as its list of names
  public class StringList : List<string> {
    public void FromPath(string path, char separator) {
      Clear();
      AddRange(path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries));
    }

    public string ToPath(char separator) {
      return string.Join("" + separator, (IEnumerable<string>)this);
    }

    public static implicit operator string(StringList list) {
      return list.ToPath('/');
    }
  }
}

namespace GM.Sync.Settings {
  public enum ExchangeSyncDirection { ToCrm, ToExchange, TwoWay }

  public enum EAExchangePullingMode { NoPulling, PullEvents, SubscribeEvents }

  public class GlobalOptions {
    public static GlobalOptions SharedInstance = new GlobalOptions();
    public static bool VerboseSynchronizer;
    public static bool VerboseEvents;
    public static bool VerboseRules;
    public static bool VerboseFieldValues;
    public static bool VerboseSugarInfo;

    public EAExchangePullingMode ExchangePullingMode { get; set; } = EAExchangePullingMode.SubscribeEvents;

    // Folder that relative data paths (key files, user data) are resolved against
    public string SyncDataPath { get; set; } = Environment.CurrentDirectory;

    // Folder that holds the shipped templates (syncdefs, ...)
    public string TemplatesPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
    public bool Modified { get; private set; }

    public string ResolveSyncDataPath(string path) {
      return Path.GetFullPath(Path.Combine(SyncDataPath, path));
    }

    public string ResolveTemplatesPath(string path) {
      return Path.Combine(TemplatesPath, path);
    }

    // Marks the options as to be saved
    public void SetModified() {
      Modified = true;
    }
  }

  public class ExchangeConnectionSettings {
    public string User { get; set; }
    public string Url { get; set; }
  }

  public class ExchangeSugarSyncSettings {
    public string Id { get; set; }
    public ExchangeConnectionSettings ExchangeConnectionSettings { get; set; } = new ExchangeConnectionSettings();
    // How often the CRM side of each sync setting is due
    public TimeSpan SugarSchedule { get; set; }

    public string GetSyncSettingsId() {
      return Id;
    }
  }

  // One user's sync: the mail server account and its sync settings
  public class UserSyncSettings {
    public object activeMailServerConnection;

    public string ExchangeUserId { get; set; }
    public string SugarUserId { get; set; }
    public ExchangeSugarSyncSettings ExchangeSugarSyncSettings { get; set; }
    public List<SyncItemSetting> AllSyncSettings { get; } = new List<SyncItemSetting>();

    public object ActiveConnection {
      get { return activeMailServerConnection; }
    }

    public SyncItemSetting FindSyncItemSetting(string id) {
      return AllSyncSettings.Find(s => s.GetFollowScope() == id);
    }

    // The user's time zone is the machine's
    public TimeZoneInfo GetTimeZone() {
      return TimeZoneInfo.Local;
    }

    // A path in the user's own data folder
    public string ResolveDataItemPath(string path) {
      return GlobalOptions.SharedInstance.ResolveSyncDataPath(Path.Combine(ExchangeUserId, path));
    }
  }

  // Which modules a sync setting joins, on which adapters
  public class ExchangeSyncTemplate {
    public string FromAdapter { get; set; }
    public string FromModule { get; set; }
    public string ToModule { get; set; }
  }

  // One module of a user synced between the mail server folder and the CRM
  public class SyncItemSetting {
    public class Folder {
      public StringList Path { get; set; } = new StringList();
    }

    public string Id { get; set; }
    public UserSyncSettings UserSyncSettings { get; set; }
    public bool Enabled { get; set; }
    public ExchangeSyncDirection SyncDirection { get; set; }
    public ExchangeSyncTemplate Template { get; set; }
    public Folder ExchangeFolder { get; } = new Folder();

    public string FolderText {
      get { return ExchangeFolder.Path.ToPath('/'); }
    }

    // Prepares the setting to sync once its folder is resolved
    public void Init() {
      Initialized = true;
    }

    public bool Initialized { get; private set; }

    public ExchangeSyncTemplate GetTemplate() {
      return Template;
    }

    public string GetScope() {
      return Id;
    }

    // The scope under which this setting's folder monitors and watermarks are kept
    public string GetFollowScope() {
      return Id + ".follow";
    }
  }

  public class LDisplayNameAttribute : DisplayNameAttribute {
    public LDisplayNameAttribute(string displayName) : base(displayName) { }
  }

  public class LDescriptionAttribute : DescriptionAttribute {
    public LDescriptionAttribute(string description) : base(description) { }
  }

  // Marks a setting that a cloud-hosted engine shows but doesn't let the user edit
  [AttributeUsage(AttributeTargets.Property)]
  public class CloudReadOnlyAttribute : Attribute { }
}
