/*
 * Delivers each published event object to every handler in one process-wide list. Subscribe and
 * Unsubscribe change that list under a lock. Publish copies the list under the same lock and then
 * calls the handlers outside it, in subscription order, on the calling thread. A handler added
 * twice runs twice, and an exception from a handler stops the handlers after it.
 */
using System;
using System.Collections.Generic;

namespace Encore.DAL.Publisher
{
    /// <summary>
    /// Hands each published event to every handler the caller has subscribed.
    /// </summary>
    public class FrameworkEventPublisher : IEventPublisher
    {
        private static readonly List<Action<object>> Handlers = new List<Action<object>>();

        public static void Subscribe(Action<object> handler)
        {
            lock (Handlers)
            {
                Handlers.Add(handler);
            }
        }

        public static void Unsubscribe(Action<object> handler)
        {
            lock (Handlers)
            {
                Handlers.Remove(handler);
            }
        }

        public void Publish(object frameworkEvent)
        {
            Action<object>[] handlers;
            lock (Handlers)
            {
                // The copy lets a handler subscribe or unsubscribe during delivery without
                // changing the list being looped over.
                handlers = Handlers.ToArray();
            }

            foreach (Action<object> handler in handlers)
            {
                handler(frameworkEvent);
            }
        }
    }
}
