namespace TapBattle {
    /// <summary>
    /// A listener for one event struct type. EventManager keeps every listener as
    /// EventListenerBase and casts back to this per type when it triggers.
    /// </summary>
    public interface EventListener<T> : EventListenerBase {
        void OnEvent(T e);
    }
}
