/*
 * Keeps a static registry of listeners keyed by event struct type and acts as the
 * publish/subscribe bus for the TapBattle events. AddListener creates a type's list on first use
 * and ignores a listener already in it. RemoveListener drops a type's list once its last listener
 * is gone. TriggerEvent delivers an event to the listeners of its type.
 */
using System;
using System.Collections.Generic;

namespace TapBattle {
    public static class EventManager {
        /// <summary>
        /// Each list holds only EventListener&lt;T&gt; objects for its key type T, which lets
        /// TriggerEvent cast them back safely.
        /// </summary>
        static Dictionary<Type, List<EventListenerBase>> _subscribersList;

        static EventManager() {
            _subscribersList = new Dictionary<Type, List<EventListenerBase>>();
        }


        public static void AddListener<Event>(EventListener<Event> listener) where Event : struct {
            Type eventType = typeof(Event);

            if(!_subscribersList.ContainsKey(eventType)) {
                _subscribersList[eventType] = new List<EventListenerBase>();
            }

            if(!SubscriptionExists(eventType, listener)) {
                _subscribersList[eventType].Add(listener);
            }
        }

        public static void RemoveListener<Event>(EventListener<Event> listener) where Event : struct {
            Type eventType = typeof(Event);

            if(!_subscribersList.ContainsKey(eventType)) {
                return;
            }

            List<EventListenerBase> subscriberList = _subscribersList[eventType];

            foreach(EventListenerBase subscriber in subscriberList) {
                // Matches by reference, so only the same listener instance is removed. Returning
                // straight after Remove stops the loop from continuing over the changed list.
                if(subscriber == listener) {
                    subscriberList.Remove(subscriber);
                    if(subscriberList.Count == 0) {
                        _subscribersList.Remove(eventType);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Calls every listener of this exact struct type in the order they were added. With no
        /// listeners it does nothing. It calls those listening when it starts, so a listener may add
        /// or remove listeners, itself included, while it is called.
        /// </summary>
        public static void TriggerEvent<Event>(Event newEvent) where Event : struct {
            List<EventListenerBase> subscriberList;

            if(!_subscribersList.TryGetValue(typeof(Event), out subscriberList)) {
                return;
            }

            foreach(EventListenerBase subscriber in subscriberList.ToArray()) {
                (subscriber as EventListener<Event>).OnEvent(newEvent);
            }
        }

        /// <summary>
        /// Checks by reference, so two distinct listener objects are never treated as duplicates.
        /// </summary>
        private static bool SubscriptionExists(Type type, EventListenerBase receiver) {
            List<EventListenerBase> subscriberList;

            if(!_subscribersList.TryGetValue(type, out subscriberList)) {
                return false;
            }

            bool exists = false;

            foreach(EventListenerBase subscriber in subscriberList) {
                if(subscriber == receiver) {
                    exists = true;
                    break;
                }
            }

            return exists;
        }
    }
}
