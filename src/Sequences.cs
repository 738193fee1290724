using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {
	public Transform target;

	void Start() {
		// Build a sequence
		Sequence sequence = DOTween.Sequence();
		sequence.Append(target.DOMoveY(2, 1)); // Tweens can be both sequenced and joined at the same time
		sequence.Join(target.DORotate(new Vector3(0, 135, 0), 1)); // Join method works the same as in Append
		// After this append the sequence lasts 2 seconds, so the inserted X move below runs from
		// time 0 across both steps.
		sequence.Append(target.DOScaleY(0.2f, 1));

                                               // Insert an absolute positioned tween at a specific position in the sequence
		sequence.Insert(0, target.DOMoveX(4, sequence.Duration()).SetRelative());
		// Set the sequence to repeat 4 times, yoyo style
		sequence.SetLoops(4, LoopType.Yoyo);
	}
}
