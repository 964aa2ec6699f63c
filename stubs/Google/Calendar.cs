// Stand-in for Google's Calendar API client (Google.Apis.Calendar.v3), which is not served here.
// The account's calendars and their events are kept in memory.
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Apis.StandIn;

namespace Google.Apis.Calendar.v3 {
  public class CalendarService {
    public static class Scope {
      public const string Calendar = "https://www.googleapis.com/auth/calendar";
    }

    // The account's calendars; a test or the example may fill them directly
    public static CalendarAccount Account = new CalendarAccount();

    /// <summary>
    /// The initializer is ignored here, unlike the real client, which takes its credentials and
    /// application name from it; every service instance shares the static Account.
    /// </summary>
    public CalendarService(BaseClientService.Initializer initializer) {
      CalendarList = new CalendarListResource(Account);
      Calendars = new CalendarsResource(Account);
      Events = new EventsResource(Account);
    }

    public CalendarListResource CalendarList { get; private set; }
    public CalendarsResource Calendars { get; private set; }
    public EventsResource Events { get; private set; }
  }

  public class CalendarAccount {
    public List<Data.Calendar> Calendars = new List<Data.Calendar>();
    // Events by calendar id
    public Dictionary<string, List<Event>> Events = new Dictionary<string, List<Event>>();
    public int LastId = 0;
  }

  public class CalendarListResource {
    readonly CalendarAccount account;
    public CalendarListResource(CalendarAccount account) { this.account = account; }

    public Request<CalendarList> List() {
      return new Request<CalendarList>(() => new CalendarList {
        Items = account.Calendars.Select(c => new CalendarListEntry { Id = c.Id, Summary = c.Summary }).ToList()
      });
    }
  }

  public class CalendarsResource {
    readonly CalendarAccount account;
    public CalendarsResource(CalendarAccount account) { this.account = account; }

    public Request<Data.Calendar> Insert(Data.Calendar body) {
      return new Request<Data.Calendar>(() => {
        var cal = new Data.Calendar { Id = "cal" + (++account.LastId) + "@group.calendar.google.com", Summary = body.Summary };
        account.Calendars.Add(cal);
        return cal;
      });
    }
  }

  public class EventsResource {
    readonly CalendarAccount account;
    public EventsResource(CalendarAccount account) { this.account = account; }

    public Request<string> Delete(string calendarId, string eventId) {
      return new Request<string>(() => {
        List<Event> events;
        // Deleting an unknown calendar or event does nothing here, whereas the real API answers
        // with an error.
        if (account.Events.TryGetValue(calendarId, out events)) events.RemoveAll(e => e.Id == eventId);
        return "";
      });
    }
  }
}

namespace Google.Apis.Calendar.v3.Data {
  public class Event {
    public string Id { get; set; }
    public string Summary { get; set; }
  }

  public class Calendar {
    public string Id { get; set; }
    public string Summary { get; set; }
  }

  public class CalendarListEntry {
    public string Id { get; set; }
    public string Summary { get; set; }
  }

  public class CalendarList {
    public IList<CalendarListEntry> Items { get; set; }
  }
}
