/*
 * Base class for shop screens. Subclasses supply the appear and disappear effects and goback.
 * While a shop is enabled it is registered with BackPressHandler, so a back press calls goback.
 */
using DG.Tweening;
using UnityEngine;

namespace QuaroNor.UI
{
    public abstract class ShopGeneral : MonoBehaviour, BackPressListener
    {
        protected abstract void setupAppearanceValues();
        public abstract void startAppearanceEffect(TweenCallback onComplete = null);

        public abstract void startDisappearanceEffect(TweenCallback onComplete = null);

        public abstract void goback();

        public bool onBackPress()
        {
            goback();
            return true;
        }

        private void OnEnable()
        {
            // Registration follows the enabled state, so a disabled shop stops receiving back
            // presses.
            BackPressHandler.addListener(this);
        }

        private void OnDisable()
        {
            BackPressHandler.removeListener(this);
        }
        
    }
}
