/*
 * Shows the user's gift box count as "x<n>" and refreshes it on each GiftBoxChangingEvent. When
 * the count drops to zero or below, it hides itself after half a second, which also unregisters it
 * through OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaroNor;
using Lean.Localization;
using TapBattle;

public class GiftBoxButton : MonoBehaviour, EventListener<GiftBoxChangingEvent>
{
    public Text textGiftBox;
    public void OnEvent(GiftBoxChangingEvent newEvent)
    {
        if(newEvent.giftBox > 0){
            textGiftBox.text = "x" + newEvent.giftBox;
        }else{            
            Invoke("setInactive", 0.5f);
        }
    }
    void setInactive(){
        gameObject.SetActive(false);
    }
    void OnEnable()
    {   
        // The count is read at enable time because events sent while the button was disabled were
        // not received.
        textGiftBox.text = "x" + User.main.giftboxes;     
        TapBattle.EventRegister.StartEventListener<GiftBoxChangingEvent>(this);
    }
    void OnDisable()
    {
        TapBattle.EventRegister.StopEventListener<GiftBoxChangingEvent>(this);
    }
}
