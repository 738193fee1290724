/*
 * Makes a star pulse forever. zoomIn and zoomOut start each other on completion, each after a new
 * random delay of 2 to 5 s. The scales and duration are picked once per star at Start.
 */
using DG.Tweening;
using UnityEngine;

public class StarBlinker : MonoBehaviour
{
	private float maxScale;

	private float minScale;

	private float duration;

	private void Start()
	{
		minScale = Random.Range(0.2f, 0.4f);
		maxScale = Random.Range(0.5f, 0.7f);
		duration = Random.Range(2f, 3f);
		zoomIn();
	}

	private void zoomIn()
	{
		base.transform.DOScale(maxScale, duration).SetDelay(Random.Range(2f, 5f)).OnComplete(zoomOut);
	}

	private void zoomOut()
	{
		base.transform.DOScale(minScale, duration).SetDelay(Random.Range(2f, 5f)).OnComplete(zoomIn);
	}
}
