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
      return string.Join("" + separator, this);
    }
  }
}

namespace GM.Sync.Settings {
  public class GlobalOptions {
    public static GlobalOptions SharedInstance = new GlobalOptions();

    // Folder that relative data paths (key files, user data) are resolved against
    public string SyncDataPath { get; set; } = Environment.CurrentDirectory;

    public string ResolveSyncDataPath(string path) {
      return Path.GetFullPath(Path.Combine(SyncDataPath, path));
    }
  }

  public class ExchangeConnectionSettings {
    public string User { get; set; }
    public string Url { get; set; }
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
