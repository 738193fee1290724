using DG.Tweening;
using UnityEngine;


#if UNITY_5_3 || UNITY_5_3_OR_NEWER
using UnityEngine.UI;
using UnityEngine.SceneManagement;
#endif

namespace QuaroNor.UI
{
    public class CreditScene : MonoBehaviour, BackPressListener
    {

        public Transform buttonBack;

        public Text sceneTitle;
        public CanvasGroup iconGroup;

        public Transform developGroup;

        private bool closing;

        // Use this for initialization
        void Start()
        {
            sceneTitle.DOFade(0, 0.3f).From();
            iconGroup.DOFade(0, 0.3f).From().SetDelay(0.1f);
            developGroup.DOLocalMoveX(1080, 0.3f).From();

            buttonBack.DOLocalMoveX(-300, 0.3f).From(true);
        }

        public bool onBackPress()
        {
            onClickButtonBack();
            return true;
        }

        public void onClickButtonBack()
        {
            // A second press during the 0.3 s exit does nothing.
            if (closing)
            {
                return;
            }
            closing = true;
            SoundManager.playSoundOnClick();
            sceneTitle.DOFade(0, 0.3f);
            iconGroup.DOFade(0, 0.3f);
            buttonBack.DOLocalMoveX(-300, 0.3f).SetRelative();
            developGroup.DOLocalMoveX(-1080, 0.3f).OnComplete(()=>
            {
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Credit");
                FindObjectOfType<SettingScene>().startAppearanceEffect();
            });
        }

        void OnEnable()
        {
            BackPressHandler.addListener(this);
        }

        void OnDisable()
        {
            BackPressHandler.removeListener(this);
        }
    }
}
