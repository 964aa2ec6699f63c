// Stand-in for Google's GData contacts client (Google.GData.*, Google.Contacts), which is not
// served here. The account's contact groups and contacts are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Client {
  public class RequestSettings {
    public RequestSettings(string applicationName, string accessToken) {
      ApplicationName = applicationName;
      AccessToken = accessToken;
    }

    public string ApplicationName { get; private set; }
    public string AccessToken { get; private set; }
    public bool AutoPaging { get; set; }
    public bool UseSSL { get; set; }
  }
}

namespace Google.GData.Extensions {
  public class Feed<T> {
    public Feed(IEnumerable<T> entries) { Entries = entries; }
    public IEnumerable<T> Entries { get; private set; }
  }
}

namespace Google.GData.Contacts {
  public static class GroupsQuery {
    public static string CreateGroupsUri(string user) {
      return "https://www.google.com/m8/feeds/groups/" + Uri.EscapeDataString(user) + "/full";
    }
  }
}

namespace Google.Contacts {
  public class Group {
    public string Id { get; set; }
    public string Title { get; set; }
    // The system group's name ("Contacts", "Friends", ...); null for a user's own group
    public string SystemGroup { get; set; }
  }

  public class Contact {
    public string Id { get; set; }
    public string Name { get; set; }
  }

  public class ContactsAccount {
    public List<Group> Groups = new List<Group>();
    public List<Contact> Contacts = new List<Contact>();
    public int LastId = 0;
  }

  public class ContactsRequest {
    // The account's contacts; a test or the example may fill them directly
    public static ContactsAccount Account = new ContactsAccount();

    public ContactsRequest(RequestSettings settings) {
      Settings = settings;
    }

    public RequestSettings Settings { get; private set; }

    public Feed<Group> GetGroups() {
      return new Feed<Group>(Account.Groups.ToList());
    }

    public T Insert<T>(Uri feedUri, T entry) where T : Group {
      entry.Id = feedUri.AbsoluteUri.Replace("/full", "/base/") + (++Account.LastId);
      Account.Groups.Add(entry);
      return entry;
    }

    public void Delete(Contact entry) {
      Account.Contacts.RemoveAll(c => c.Id == entry.Id);
    }
  }
}
