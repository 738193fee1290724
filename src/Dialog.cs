/*
 * Base class for modal dialogs. Child 0 is the panel that slides in and out, and the root Image is
 * a backdrop that fades. Start shows the dialog, and both the back key and the close button go
 * through closeDialog. When its slide-out tween completes, it calls onClosed, then the caller's
 * callback, then the subclass's removeSelf. Back-press listening is registered only while the
 * component is enabled.
 */
using System;
using DG.Tweening;
using QuaroNor;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public abstract class Dialog : MonoBehaviour, BackPressListener
{
	public AudioClip openingSound;

	public Action onClosed;

	protected abstract void removeSelf();

	protected virtual void Start()
	{
		// Device is initialized only while matchedWidthWidth is still zero.
		if (Device.matchedWidthWidth == 0f)
		{
			Device.initialize();
		}
		showDialog();
	}

	protected virtual void showDialog()
	{
		TransformEffect.slideDown(base.transform.GetChild(0));
		// From() fades the backdrop in from alpha 0 to its set alpha over 0.3 s, and
		// onDialogAppeared runs when that fade ends.
		base.transform.GetComponent<Image>().DOFade(0f, 0.3f).From().OnComplete(onDialogAppeared);
		if (openingSound != null)
		{
			SoundManager.instance.playClip(openingSound);
		}
	}

	protected virtual void onDialogAppeared()
	{
	}

	protected void setBackgroundHeight(float height)
	{
		RectTransform component = base.transform.GetChild(0).GetComponent<RectTransform>();
		component.DOSizeDelta(new Vector2(component.sizeDelta.x, height), 0.2f);
	}

	private void OnEnable()
	{
		BackPressHandler.addListener(this);
	}

	private void OnDisable()
	{
		BackPressHandler.removeListener(this);
	}

	public virtual bool onBackPress()
	{
		SoundManager.playSoundOnClick();
		closeDialog();
		return true;
	}

	public virtual void onClickButtonClose()
	{
		SoundManager.playSoundOnClick();
		closeDialog();
	}

	public void closeDialog()
	{
		closeDialog(null);
	}

	public virtual void closeDialog(Action onComplete)
	{
		base.transform.GetComponent<Image>().DOFade(0f, 0.3f);
		// The callbacks are driven only by the slide-out tween's completion; the 0.3 s fade is not
		// awaited.
		TransformEffect.slideUp(base.transform.GetChild(0)).OnComplete(delegate
		{
			if (onClosed != null)
			{
				onClosed();
			}
			if (onComplete != null)
			{
				onComplete();
			}
			removeSelf();
		});
	}
}
