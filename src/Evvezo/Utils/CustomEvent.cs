using System.Collections.Generic;

namespace Evvezo.Utils
{
    /// <summary>
    /// An analytics event as AdsService hands it to its subscribers.
    /// </summary>
    public class CustomEvent
    {
        public readonly string eventName;
        public readonly Dictionary<string, string> param;

        public CustomEvent(string eventName, Dictionary<string, string> param)
        {
            this.eventName = eventName;
            this.param = param;
        }
    }
}
