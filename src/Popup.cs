using System;

/// <summary>
/// A popup for PopupQueue; it must call onDismiss exactly once, when it goes away.
/// </summary>
public interface Popup
{
    void show(Action onDismiss);
}
