/*
 * Pulses the object forever: after timeDelay it scales linearly to 1.1 over timeZoom, then back to
 * 1, and repeats, waiting timeDelay again in each cycle.
 */
using DG.Tweening;
using UnityEngine;

public class MagicZoom : MonoBehaviour
{
	public float timeZoom = 0.1f;   
	public float timeDelay = 0.5f;

	void Start()
	{
		zoomIn();

	}

	void zoomIn()
	{
		this.transform.DOScale(1.1f, timeZoom).SetDelay(timeDelay).SetEase(Ease.Linear).OnComplete(zoomOut);
	}
	void zoomOut()
	{
		this.transform.DOScale(1f, timeZoom).SetEase(Ease.Linear).OnComplete(zoomIn);
	}
}
