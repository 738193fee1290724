/*
 * Spawns drifting sparkle images for as long as the component is enabled. Each second it starts
 * `rateOverTime` spawns, each delayed by a random 0–1 s so they spread out. Each sparkle gets
 * random tint, alpha, size and angle, drifts along X, then shrinks and is destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class StarlightEmitter : MonoBehaviour
{
	public GameObject prefab;
	public Color color1, color2;
	public int rateOverTime = 10;

	void OnEnable()
	{
		StartCoroutine(doEmit());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator doEmit()
	{
		while (true)
		{
			for (int i=0; i<rateOverTime; i++)
			{
				StartCoroutine(createSeed());
			}

			yield return new WaitForSeconds(1);
		}
	}

	IEnumerator createSeed()
	{
		yield return new WaitForSeconds(Random.Range(0, 1f));

		var seed = Instantiate(prefab, transform, true);

		var image = seed.GetComponentInChildren<Image>();
		// The tint is a random blend of the two colours, with alpha 0.3–1.
		var c = Color.Lerp(color1, color2, Random.Range(0, 1f));
		c.a = Random.Range(0.3f, 1f);
		image.color = c;

		image.transform.localScale = Vector3.one * Random.Range(0.2f, 1f);
		seed.transform.eulerAngles = Vector3.forward * Random.Range(-180f, 180f);

		float moveTime = Random.Range(4f, 6f);
		// The integer overload of Random.Range gives 80–119.
		image.transform.DOLocalMoveX(Random.Range(80, 120), moveTime).SetEase(Ease.Linear);
		// Shrinking starts 0.2–1 s before the drift ends and takes 1 s. Example: a 5 s drift with
		// a 0.5 s offset shrinks from 4.5 s to 5.5 s, and the sparkle is then destroyed.
		image.transform.DOScale(0.01f, 1).SetDelay(moveTime - Random.Range(0.2f, 1f))
			.OnComplete(delegate
			{
				Destroy(seed);
			});
	}
}
