namespace TapBattle {
    /// <summary>
    /// Common base of every EventListener&lt;T&gt;, so EventManager can hold listeners of any event
    /// type in one list.
    /// </summary>
    public interface EventListenerBase {
    }
}
