/*
 * Shares one broker per process that maps topic names to handler lists: Subscribe appends a
 * handler, and Publish calls a topic's handlers on the calling thread in the order they
 * subscribed.
 */
using System;
using System.Collections.Generic;

namespace SimpleEventBroker
{
    /// <summary>
    /// Process-wide publish/subscribe by topic name.
    /// </summary>
    public class EventBroker
    {
        private static readonly EventBroker instance = new EventBroker();

        /// <summary>
        /// Guarded by locking the dictionary itself; a topic's list is made on its first Subscribe
        /// and then stays, and a handler added twice runs twice.
        /// </summary>
        private readonly Dictionary<string, List<Action<object>>> subscribers = new Dictionary<string, List<Action<object>>>();

        public static EventBroker Instance
        {
            get { return instance; }
        }

        public void Subscribe(string topic, Action<object> handler)
        {
            lock (subscribers)
            {
                List<Action<object>> handlers;
                if (!subscribers.TryGetValue(topic, out handlers))
                {
                    handlers = new List<Action<object>>();
                    subscribers[topic] = handlers;
                }
                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Hands the data to every subscriber of the topic; a topic without subscribers is
        /// dropped.
        /// </summary>
        public void Publish(string topic, object data)
        {
            List<Action<object>> handlers;
            lock (subscribers)
            {
                if (!subscribers.TryGetValue(topic, out handlers))
                    return;
                // Handlers run on this copy outside the lock, so one that subscribes while being
                // called does not change the list under the loop, which would throw, and other
                // threads are not held up while handlers run.
                handlers = new List<Action<object>>(handlers);
            }
            foreach (var handler in handlers)
                handler(data);
        }
    }
}
