/*
 * Extension methods that let any EventListener<T> call this.StartEventListener<T>() or
 * this.StopEventListener<T>(), which forward to EventManager's add and remove.
 */
using UnityEngine;

namespace TapBattle {
    public static class EventRegister {
        public delegate void Delegate<T>(T eventType);

        public static void StartEventListener<EventType>(this EventListener<EventType> caller) where EventType : struct {
            EventManager.AddListener<EventType>(caller);
        }

        public static void StopEventListener<EventType>(this EventListener<EventType> caller) where EventType : struct {
            EventManager.RemoveListener<EventType>(caller);
        }
    }
}
