using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Basics : MonoBehaviour {
	public Transform cubeA, cubeB;

	/// <summary>
	/// Both cubes move by (-2, 2, 0) from their start and back; a loop count of -1 repeats forever.
	/// </summary>
	void Start() {
		// Init DOTween (logging errors only).
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

		// Simple movement tween
		cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

		// Alternate syntax based on a standard C# delegate (useful to tween non-Unity variables)
		DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
	}
}
