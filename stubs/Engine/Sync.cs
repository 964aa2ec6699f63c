// Stand-in for the sync engine that loads the parts (adapters, conversion definitions and the
// backend factory base): in memory, with only the members the parts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GM.Sync.Processor;
using GM.Sync.Settings;
using VALRABEX.Common.Model;
using VALRABEX.Common.Sync;

namespace VALRABEX.Common {
  public static class Verbose {
    public static bool VerboseSugarInfo;
  }
}

namespace VALRABEX.Common.Model {
  // A synced record
  public class DataItem {
    public static bool VerboseFieldValues;
  }
}

namespace VALRABEX.Common.Sync {
  // One side of a sync: a mail server or CRM account
  public class SynchAdapter {
    public class Options : Dictionary<string, string> {
      // An option given again takes the new value
      public new void Add(string name, string value) {
        this[name] = value;
      }

      // Takes "name=value" pairs separated by ';' or line breaks
      public void ApplyOverrideOptionValues(string values) {
        foreach (var pair in (values ?? "").Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) {
          int eq = pair.IndexOf('=');
          if (eq > 0) {
            this[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
          }
        }
      }
    }

    public Options AdapterOptions { get; } = new Options();
    public Action<string> _OnStatus;
  }

  public static class ConversionRules {
    public static bool VerboseRules;
  }

  public static class ExpressionEngine {
    public static List<string> RuleNamespaces = new List<string>();
    public static Dictionary<string, string> RuleNamespaceAliases = new Dictionary<string, string>();
  }

  // Conversion definitions: a base file, extended by the files of the override folders
  public class ConversionInfo {
    public List<string> Files { get; } = new List<string>();
    public XElement Definitions { get; private set; }

    public static ConversionInfo Init(object toolContext, string path, string fileName, string[] overridePaths, string overridePattern) {
      var info = new ConversionInfo();
      info.Load(Path.Combine(path, fileName));
      foreach (var dir in overridePaths.Where(Directory.Exists)) {
        foreach (var file in Directory.GetFiles(dir, overridePattern).OrderBy(f => f)) {
          info.Load(file);
        }
      }
      return info;
    }

    void Load(string file) {
      var root = XElement.Load(file);
      if (Definitions == null) {
        Definitions = root;
      } else {
        Definitions.Add(root.Elements());
      }
      Files.Add(file);
    }
  }

  // Where a repository's definitions are found
  public class RepositoryInfo {
    public static Dictionary<string, RepositoryInfo> knownRepositories = new Dictionary<string, RepositoryInfo>();

    public string Name { get; private set; }
    public string[] Paths { get; private set; }

    public static RepositoryInfo Init(string path, string[] overridePaths, string name) {
      return new RepositoryInfo { Name = name, Paths = new[] { path }.Concat(overridePaths).ToArray() };
    }
  }
}

namespace GM.Sync.Sugar {
  // The engine's base for a mail server backend plug-in
  public abstract class SugarCrmBackendFactory {
    public virtual string Id {
      get { return GetType().Name; }
    }

    // What the engine hands to the conversion rules
    public object ToolContext { get; set; }
    public bool FastSyncReady { get; private set; }

    public abstract string MailRepositoryId { get; }
    public abstract SynchAdapter CreateExchangeAdapter(ExchangeSugarSyncSettings SyncSettings, string moduleName, string mUserName, string folderPath, string overrideOptionValues);
    public abstract object InitExchangeConnector(UserSyncSettings user);
    public abstract ConversionInfo ProcessorInit(SyncProcessor p);
    public abstract bool ProcessorInitExchangeAdapter(SyncProcessor p, SyncItemSetting item, ExchangeSyncTemplate template);
    public abstract void ResolveExchangeFolder(SyncItemSetting sis);
    public abstract UserFolderMonitor CreateUserFolderMonitor(SyncProcessor p, UserSyncSettings user);
    public abstract object GetExchangeConnectionSettingsForDisplay(ExchangeSugarSyncSettings ExchangeSugarSyncSettings);
    public abstract bool TestExchangeConnection(ExchangeSugarSyncSettings ExchangeSugarSyncSettings, out string lastError);
    public abstract void OnExchangeItemDump(string ioFileName, DataItem item, Dictionary<string, string> _item);
    public abstract bool IsDeleteExchangeItemsSupported();
    public abstract void DeleteExchangeItems(string moduleName, string itemId, string ioFileName, SynchAdapter adapter, bool moveToDeletedItems);
    public abstract bool TestExchangeUserConnection(UserSyncSettings uss, out string errorMessage);
    public abstract void DeleteExchangeFolder(SynchAdapter adapter);

    // A field's value as the dump writes it
    public virtual string OnExchangeFieldDump(string ioFileName, object obj) {
      return "" + obj;
    }

    // Readies the processor's fast sync once the conversion definitions are loaded
    protected void InitFastSync(SyncProcessor p) {
      FastSyncReady = true;
    }
  }
}
