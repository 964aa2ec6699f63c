// Stand-in for Google's Gmail API client (Google.Apis.Gmail.v1), which is not served here.
// One mailbox is kept in memory: labels, messages and their history.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using Google.Apis.StandIn;

namespace Google.Apis.Gmail.v1 {
  public class GmailService {
    public static class Scope {
      public const string GmailModify = "https://www.googleapis.com/auth/gmail.modify";
      public const string MailGoogleCom = "https://mail.google.com/";
    }

    // The account's mailbox; a test or the example may fill it directly
    public static GmailMailbox Mailbox = new GmailMailbox();

    /// <summary>
    /// The initializer is ignored, and every service shares the static Mailbox whatever user id is
    /// passed later. The real client sends each request with the initializer's credentials to the
    /// named user's mailbox.
    /// </summary>
    public GmailService(BaseClientService.Initializer initializer) {
      Users = new UsersResource(Mailbox);
    }

    public UsersResource Users { get; private set; }
  }

  public class GmailMailbox {
    public List<Label> Labels = new List<Label> { new Label { Id = "INBOX", Name = "INBOX" } };
    // Oldest first
    public List<Message> Messages = new List<Message>();
    public List<History> History = new List<History>();
    ulong lastHistoryId = 1000;
    int lastId = 0;

    public string NextId(string prefix) {
      return prefix + (++lastId);
    }

    History Record() {
      var h = new History { Id = ++lastHistoryId };
      History.Add(h);
      return h;
    }

    public Message AddMessage(params string[] labelIds) {
      var m = new Message { Id = NextId("msg"), LabelIds = labelIds.ToList(), InternalDate = 1000L * (long)lastHistoryId };
      m.HistoryId = Record().Id;
      Messages.Add(m);
      return m;
    }

    public void AddLabels(string messageId, params string[] labelIds) {
      var m = Messages.Single(x => x.Id == messageId);
      foreach (var l in labelIds) m.LabelIds.Add(l);
      var h = Record();
      h.LabelsAdded = new List<HistoryLabelAdded> { new HistoryLabelAdded { Message = m, LabelIds = labelIds.ToList() } };
      m.HistoryId = h.Id;
    }

    public static GoogleApiException NotFound(string what) {
      return new GoogleApiException("gmail", what + " not found") { HttpStatusCode = HttpStatusCode.NotFound };
    }
  }

  public class UsersResource {
    public UsersResource(GmailMailbox box) {
      Labels = new LabelsResource(box);
      History = new HistoryResource(box);
      Messages = new MessagesResource(box);
    }

    public LabelsResource Labels { get; private set; }
    public HistoryResource History { get; private set; }
    public MessagesResource Messages { get; private set; }

    public class LabelsResource {
      readonly GmailMailbox box;
      public LabelsResource(GmailMailbox box) { this.box = box; }

      public Request<Label> Get(string userId, string id) {
        return new Request<Label>(() => box.Labels.FirstOrDefault(l => l.Id == id) ?? throw GmailMailbox.NotFound("label " + id));
      }

      public Request<ListLabelsResponse> List(string userId) {
        return new Request<ListLabelsResponse>(() => new ListLabelsResponse { Labels = box.Labels.ToList() });
      }

      /// <summary>
      /// A name already in use is added again as a new label here, whereas Gmail refuses it with a
      /// conflict error.
      /// </summary>
      public Request<Label> Create(Label body, string userId) {
        return new Request<Label>(() => {
          var label = new Label { Id = box.NextId("Label_"), Name = body.Name };
          box.Labels.Add(label);
          return label;
        });
      }

      public Request<string> Delete(string userId, string id) {
        return new Request<string>(() => box.Labels.RemoveAll(l => l.Id == id) > 0 ? "" : throw GmailMailbox.NotFound("label " + id));
      }
    }

    public class HistoryResource {
      readonly GmailMailbox box;
      public HistoryResource(GmailMailbox box) { this.box = box; }

      public ListRequest List(string userId) {
        return new ListRequest(box);
      }

      // Records after StartHistoryId, oldest first, a page at a time
      public class ListRequest : Request<ListHistoryResponse> {
        const int PageSize = 100;
        readonly GmailMailbox box;
        public ListRequest(GmailMailbox box) : base(null) { this.box = box; }

        public ulong? StartHistoryId { get; set; }
        public string PageToken { get; set; }

        public override ListHistoryResponse Execute() {
          if (!box.History.Any(h => h.Id == StartHistoryId)) {
            throw GmailMailbox.NotFound("history id " + StartHistoryId);
          }
          // The page token here is a plain item offset, whereas Gmail's page tokens are opaque
          // strings.
          int skip = string.IsNullOrEmpty(PageToken) ? 0 : int.Parse(PageToken);
          var after = box.History.Where(h => h.Id > StartHistoryId).ToList();
          return new ListHistoryResponse {
            History = after.Skip(skip).Take(PageSize).ToList(),
            NextPageToken = after.Count > skip + PageSize ? "" + (skip + PageSize) : null
          };
        }
      }
    }

    public class MessagesResource {
      readonly GmailMailbox box;
      public MessagesResource(GmailMailbox box) { this.box = box; }

      public Request<Message> Get(string userId, string id) {
        return new Request<Message>(() => box.Messages.FirstOrDefault(m => m.Id == id) ?? throw GmailMailbox.NotFound("message " + id));
      }

      public Request<string> Delete(string userId, string id) {
        return new Request<string>(() => box.Messages.RemoveAll(m => m.Id == id) > 0 ? "" : throw GmailMailbox.NotFound("message " + id));
      }

      public ListRequest List(string userId) {
        return new ListRequest(box);
      }

      // Newest message first
      public class ListRequest : Request<ListMessagesResponse> {
        readonly GmailMailbox box;
        public ListRequest(GmailMailbox box) : base(null) { this.box = box; }

        public long? MaxResults { get; set; }

        /// <summary>
        /// Whole Message objects with labels and dates come back here, whereas the Gmail API lists
        /// only each message's id and thread id.
        /// </summary>
        public override ListMessagesResponse Execute() {
          IEnumerable<Message> newest = Enumerable.Reverse(box.Messages);
          return new ListMessagesResponse { Messages = newest.Take((int)(MaxResults ?? 100)).ToList() };
        }
      }
    }
  }
}

namespace Google.Apis.Gmail.v1.Data {
  public class Label {
    public string Id { get; set; }
    public string Name { get; set; }
  }

  public class Message {
    public string Id { get; set; }
    public ulong? HistoryId { get; set; }
    public long? InternalDate { get; set; }
    public IList<string> LabelIds { get; set; }
  }

  public class History {
    public ulong? Id { get; set; }
    public IList<HistoryLabelAdded> LabelsAdded { get; set; }
  }

  public class HistoryLabelAdded {
    public Message Message { get; set; }
    public IList<string> LabelIds { get; set; }
  }

  public class ListLabelsResponse {
    public IList<Label> Labels { get; set; }
  }

  public class ListHistoryResponse {
    public IList<History> History { get; set; }
    public string NextPageToken { get; set; }
  }

  public class ListMessagesResponse {
    public IList<Message> Messages { get; set; }
  }
}
