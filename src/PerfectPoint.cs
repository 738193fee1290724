/*
 * Shows a marker sprite and its beat dancer sprite, with optional start and idle particles.
 * activate shows both at full opacity and plays the particles; onGetPerfect grows the dancer and
 * fades both out; setInitState restores scale and opacity for reuse.
 */
using UnityEngine;
using DG.Tweening;

public class PerfectPoint : MonoBehaviour, TapBattle.EventListener<TapBattle.PlayerJumpingEvent>
{
	public Transform beatDancer;
    public GameObject startParticle; 
    public GameObject idleParticle; 

    // Use this for initialization
    private void Start () {
		setAlpha(1f);
	}

    
    public void setAlpha(float alpha){
	}


    public void activate(){
		
		gameObject.SetActive(true);
        // A zero-length DOFade sets opacity to 1 right away.
        GetComponent<SpriteRenderer>().DOFade(1f, 0f);
		beatDancer.GetComponent<SpriteRenderer>().DOFade(1f, 0f);


		// Either particle object may be left unassigned; it is then skipped.
		if(startParticle != null){
			startParticle.GetComponent<ParticleSystem>().Play();
		}
		if(idleParticle != null){
			idleParticle.GetComponent<ParticleSystem>().Play();
		}

	}

    public void onGetPerfect()
    {


        beatDancer.DOScale(2f, 0.2f).SetEase(Ease.InQuad);
        // The 0.2 s delay matches the scale-up, so the dancer grows to 2x, then fades over 0.5 s
        // (0.7 s in all).
        beatDancer.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.2f).SetEase(Ease.OutQuad);
		GetComponent<SpriteRenderer>().DOFade(0f, 0.2f);

    }

	public void OnEvent(TapBattle.PlayerJumpingEvent newEvent)
	{

	}

	internal void setInitState()
	{

		// Undoes the 2x scale left by onGetPerfect.
		beatDancer.localScale = Vector3.one;
		beatDancer.GetComponent<SpriteRenderer>().DOFade(1f, 0f);
		GetComponent<SpriteRenderer>().DOFade(1f, 0f);
	}
}
