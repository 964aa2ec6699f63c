// Stand-in for Google's Tasks API client (Google.Apis.Tasks.v1), which is not served here.
// The account's task lists and their tasks are kept in memory.
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Services;
using Google.Apis.StandIn;
using Google.Apis.Tasks.v1.Data;

namespace Google.Apis.Tasks.v1 {
  public class TasksService {
    public static class Scope {
      public const string Tasks = "https://www.googleapis.com/auth/tasks";
    }

    // The account's task lists; a test or the example may fill them directly
    public static TasksAccount Account = new TasksAccount();

    public TasksService(BaseClientService.Initializer initializer) {
      Tasklists = new TasklistsResource(Account);
      Tasks = new TasksResource(Account);
    }

    public TasklistsResource Tasklists { get; private set; }
    public TasksResource Tasks { get; private set; }
  }

  public class TasksAccount {
    public List<TaskList> TaskLists = new List<TaskList>();
    // Tasks by task list id
    public Dictionary<string, List<Task>> Tasks = new Dictionary<string, List<Task>>();
    public int LastId = 0;
  }

  public class TasklistsResource {
    readonly TasksAccount account;
    public TasklistsResource(TasksAccount account) { this.account = account; }

    public Request<TaskLists> List() {
      // All lists come back in one response, without the paging that the Tasks API applies.
      return new Request<TaskLists>(() => new TaskLists { Items = account.TaskLists.ToList() });
    }

    public Request<TaskList> Insert(TaskList body) {
      return new Request<TaskList>(() => {
        var list = new TaskList { Id = "list" + (++account.LastId), Title = body.Title };
        account.TaskLists.Add(list);
        return list;
      });
    }
  }

  public class TasksResource {
    readonly TasksAccount account;
    public TasksResource(TasksAccount account) { this.account = account; }

    /// <summary>
    /// An unknown list or task is ignored here and still returns an empty result, whereas the Tasks
    /// API answers with a not-found error.
    /// </summary>
    public Request<string> Delete(string tasklist, string task) {
      return new Request<string>(() => {
        List<Task> tasks;
        if (account.Tasks.TryGetValue(tasklist, out tasks)) tasks.RemoveAll(t => t.Id == task);
        return "";
      });
    }
  }
}

namespace Google.Apis.Tasks.v1.Data {
  public class Task {
    public string Id { get; set; }
    public string Title { get; set; }
  }

  public class TaskList {
    public string Id { get; set; }
    public string Title { get; set; }
  }

  public class TaskLists {
    public IList<TaskList> Items { get; set; }
  }
}
