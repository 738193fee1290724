using System.Collections.Generic;


public class PopupQueue
{
	static List<Popup> popups = new List<Popup>();


	public PopupQueue() {}
	public static void enqueue(Popup popup)
	{
		// Newest goes to index 0, so the last element is the popup on screen.
		popups.Insert(0, popup);
		
		// Shows only when the queue was empty; otherwise it waits for earlier dismissals.
		if (popups.Count == 1 )
		{
			popup.show(() => onPopupDismiss(popup));
		}
	}
	
	static void onPopupDismiss(Popup popup)
	{
		// A popup shown before clear() is no longer in the queue: its dismissal changes nothing.
		if ( popups.Count == 0 || popups[popups.Count-1] != popup )
		{
			return;
		}
		popups.RemoveAt( popups.Count-1 );
		
		if ( popups.Count > 0 )
		{
			Popup next = popups[popups.Count-1];
			next.show(() => onPopupDismiss(next));
		}
	}
	public static void clear()
	{
		popups.Clear();
	}
}
