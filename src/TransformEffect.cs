/*
 * Runs DOTween entry and exit animations on groups of UI transforms. Each method returns a proxy
 * whose OnComplete callback fires when the last transform's move or scale tween completes. Every
 * tween starts at once and lasts 0.3 seconds, so the last one stands for the whole group. The zoom
 * methods also fade a CanvasGroup each transform must carry. The slide methods place panels off
 * the top using their RectTransform height.
 */
using DG.Tweening;
using UnityEngine;

public class TransformEffect
{
	/// <summary>
	/// Lets the caller attach a callback after the tweens have started, because the last tween
	/// reads onComplete only when it completes.
	/// </summary>
	public class iTransform
	{
		internal System.Action onComplete;
		public void OnComplete(System.Action onComplete)
		{
			this.onComplete = onComplete;
		}
	}
	public static iTransform zoomAndFadeIn(params Transform[] transforms)
	{
		float zoomScale = 0.4f;
		float scaleTime = 0.3f;
		iTransform proxy = new iTransform();
		// With no transforms, no tween is given the callback, so the proxy's OnComplete never
		// runs.
		for(int i = 0; i<transforms.Length; i++){
			int j = i;
			// From() plays each tween from alpha 0 and scale 0.4 back to the transform's current
			// values.
			transforms[i].GetComponent<CanvasGroup>().DOFade(0, scaleTime).From().SetEase(Ease.Linear);
			var tween = transforms[i].DOScale(zoomScale, scaleTime).From().SetEase(Ease.OutBack);
			// Only the last transform's scale tween gets the callback, set directly on its
			// onComplete field.
			if(j == transforms.Length - 1)
			{
				tween.onComplete = () => {
					if (proxy.onComplete != null)
					{
						proxy.onComplete();
					}
				};
			}
		}
		return proxy;
	}

	public static iTransform zoomAndFadeOut(params Transform[] transforms)
	{
		float zoomScale = 0.4f;
		float scaleTime = 0.3f;
		iTransform proxy = new iTransform();
		for(int i = 0; i<transforms.Length; i++){
			int j = i;
			// Unlike zoomAndFadeIn, these tweens end at alpha 0 and scale 0.4.
			transforms[i].GetComponent<CanvasGroup>().DOFade(0, scaleTime).SetEase(Ease.Linear);
			var tween = transforms[i].DOScale(zoomScale, scaleTime).SetEase(Ease.InBack);
			if(j == transforms.Length - 1)
			{
				tween.onComplete = () => {
					if (proxy.onComplete != null)
					{
						proxy.onComplete();
					}
				};
			}
		}
		return proxy;
	}

	public static iTransform slideDown(params Transform[] transforms)
	{
		float scaleTime = 0.3f;
		iTransform proxy = new iTransform();
		for(int i = 0; i<transforms.Length; i++){
			var j = i;
			Vector3 vec = transforms[j].localPosition;
			// Starts the panel half its height above 1100, so its lower edge sits at 1100. A panel
			// 400 tall starts at y 1300 and slides to 0.
			vec.y = 1100 + 0.5f * transforms[j].GetComponent<RectTransform>().sizeDelta.y;
			transforms[j].localPosition = vec;
			var tween = transforms[j].DOLocalMoveY(0, scaleTime);
			if(j == transforms.Length - 1)
			{
				tween.onComplete = () => {
					if (proxy.onComplete != null)
					{
						proxy.onComplete();
					}
				};
			}
		}
		return proxy;
	}

	public static iTransform slideUp(params Transform[] transforms)
	{
		float scaleTime = 0.3f;
		iTransform proxy = new iTransform();
		for(int i = 0; i<transforms.Length; i++){
			var j = i;
			// Mirrors slideDown, moving the panel back to the same off-screen y.
			var tween = transforms[i].DOLocalMoveY(1100 + 0.5f * transforms[i].GetComponent<RectTransform>().sizeDelta.y, scaleTime).SetEase(Ease.InQuad);
			if(j == transforms.Length - 1)
			{
				tween.onComplete = () => {
					if (proxy.onComplete != null)
					{
						proxy.onComplete();
					}
				};
			}
		}
		return proxy;
	}

	public static iTransform slideDownForCanvasMatchedWidth(params Transform[] transforms)
	{
		float scaleTime = 0.3f;
		iTransform proxy = new iTransform();
		for(int i = 0; i<transforms.Length; i++){
			var j = i;
			Vector3 vec = transforms[j].localPosition;
			// Like slideDown, but the base offset is half of Device.matchedHeightHeight plus 100,
			// so the start follows the canvas height.
			vec.y = Device.matchedHeightHeight / 2f + 100 + 0.5f * transforms[j].GetComponent<RectTransform>().sizeDelta.y;
			transforms[j].localPosition = vec;
			var tween = transforms[j].DOLocalMoveY(0, scaleTime);
			if(j == transforms.Length - 1)
			{
				tween.onComplete = () => {
					if (proxy.onComplete != null)
					{
						proxy.onComplete();
					}
				};
			}
		}
		return proxy;
	}

	public static iTransform slideUpForCanvasMatchedWidth(params Transform[] transforms)
	{
		float scaleTime = 0.3f;
		iTransform proxy = new iTransform();
		for(int i = 0; i<transforms.Length; i++){
			var j = i;
			var tween = transforms[i].DOLocalMoveY(Device.matchedHeightHeight / 2f + 100 + 0.5f * transforms[i].GetComponent<RectTransform>().sizeDelta.y, scaleTime).SetEase(Ease.InQuad);
			if(j == transforms.Length - 1)
			{
				tween.onComplete = () => {
					if (proxy.onComplete != null)
					{
						proxy.onComplete();
					}
				};
			}
		}
		return proxy;
	}
}
