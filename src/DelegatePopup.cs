using UnityEngine;
using System;


/// <summary>
/// A simple popup whose showing is handed to a delegate
/// </summary>
public class DelegatePopup 
 : 
	Popup
{
	public DLG_Show doShow;
	public DelegatePopup() {}
	/// <summary>
	/// Call delegateShow before this; doShow is invoked without a null check.
	/// </summary>
	public void show(Action onDismiss)
	{
		doShow(onDismiss);
	}
	public DelegatePopup delegateShow(DLG_Show doShow)
	{
		this.doShow = doShow;
		return this;
	}
	public delegate void DLG_Show(Action onDismiss);
}
