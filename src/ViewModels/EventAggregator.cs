using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvitor.ZenneVex.ViewModels
{
    /// <summary>
    /// Hands page-switch requests from any view model to the subscribers of the key's type.
    /// </summary>
    public static class EventAggregator
    {
        private static readonly List<Delegate> handlers = new List<Delegate>();

        public static void Subscribe<T>(Action<T, object> handler)
        {
            handlers.Add(handler);
        }

        public static void Publish<T>(T key, object payload)
        {
            foreach (Action<T, object> handler in handlers.OfType<Action<T, object>>().ToList())
            {
                handler(key, payload);
            }
        }
    }
}
