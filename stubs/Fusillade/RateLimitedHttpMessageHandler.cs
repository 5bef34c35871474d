// Stand-in for Fusillade's request priorities and RateLimitedHttpMessageHandler: every request is passed on to
// the inner handler at once (no queueing by priority, no de-duplication).
using System.Net.Http;

namespace Fusillade
{
    public enum Priority
    {
        Explicit = 0,
        Speculative = 10,
        Background = 20,
        UserInitiated = 100
    }

    public class RateLimitedHttpMessageHandler : DelegatingHandler
    {
        public RateLimitedHttpMessageHandler(HttpMessageHandler handler, Priority basePriority) : base(handler)
        {
        }
    }
}
