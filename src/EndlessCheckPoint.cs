/*
 * Checkpoint marker in endless play that reports being reached and plays a reveal animation. An
 * object named "Sphere" entering its trigger raises a completion-point event; setLevel colors the
 * title, and show fades in and widens the background before revealing the text and flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using TapBattle;
using UnityEngine;

public class EndlessCheckPoint : MonoBehaviour
{
    public TextMesh title;
    public TextMesh subtitle;
    public GameObject bg, flag;
    public List<Color> titleColors;

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.name.Equals("Sphere")){
            EventManager.TriggerEvent(new CollectingItemEvent(CollectingItemEvent.TYPE_ITEM_COMPLETIONPOINT, gameObject));
        }
    }

    public void setLevel(int level){
        // A negative level or an empty list leaves the color as it is.
        if (titleColors == null || titleColors.Count == 0 || level < 0){
            return;
        }
        // Levels past the list use the last color: with 3 colors, level 5 becomes index 2.
        if (level >= titleColors.Count){
            level = titleColors.Count - 1;
        }
        Color color = titleColors[level];
        title.GetComponent<TextMesh>().color = color;
    }

    public void setText(string titleText, string subtitleText){
        title.text = titleText;
        subtitle.text = subtitleText;
    }

    internal void show()
    {
        gameObject.SetActive(true);
        title.gameObject.SetActive(false);
        subtitle.gameObject.SetActive(false);
        // The flag's prior state is kept so it reappears only if it was active before.
        bool showFlag = flag.activeSelf;
        flag.SetActive(false);

        Color bgColor = bg.GetComponent<SpriteRenderer>().color;
        bgColor.a = 0;
        bg.GetComponent<SpriteRenderer>().color = bgColor;
        Vector2 bgSize = bg.GetComponent<SpriteRenderer>().size;
        bg.GetComponent<SpriteRenderer>().size = new Vector2(0, bgSize.y);
        // The background fades in over 0.15 s, waits 0.2 s, then widens from 0 to its original
        // width over 0.5 s; the text appears only after that.
        bg.GetComponent<SpriteRenderer>().DOFade(1, 0.15f).OnComplete(() =>
        {
            DOVirtual.Float(0, bgSize.x, 0.5f, x =>
            {
                bg.GetComponent<SpriteRenderer>().size = new Vector2(x, bgSize.y);
            }).SetDelay(0.2f).OnComplete(()=>{
                title.gameObject.SetActive(true);
                subtitle.gameObject.SetActive(true);
                if (showFlag){
                    flag.SetActive(true);
                }
            });
        });
    }
}
