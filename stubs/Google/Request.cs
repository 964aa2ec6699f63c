// Part of the stand-ins for Google's API clients: a request that runs against the in-memory
// account when it is executed.
using System;

namespace Google.Apis.StandIn {
  public class Request<T> {
    readonly Func<T> run;

    public Request(Func<T> run) {
      this.run = run;
    }

    public virtual T Execute() {
      return run();
    }
  }
}
