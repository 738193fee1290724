/*
 * Moves its object forward along its own z axis at GameManager.gameSpeed units per second while a
 * game runs and movement is not locked. Game start and end events toggle the running flag;
 * handlers are attached on enable and removed on disable.
 */
using UnityEngine;

namespace QuaroNor.UI
{
    public class MoveForward : MonoBehaviour
    {
	
        public bool isStarted = false;
        private bool locked = false;
		private void OnEnable()
		{
			GameManager.OnGameStarted +=OnGameStarted;
			GameManager.OnGameEnded+=OnGameEnded;
		}
	     
        void OnDisable ()
        {
		
			GameManager.OnGameStarted -=OnGameStarted;
			GameManager.OnGameEnded-=OnGameEnded;
        }
		
		internal void OnGameStarted()
		{
            Debug.Log ("OnGameStarted");
			isStarted=true;
		}

        public void onContinue()
        {
            Debug.Log ("onContinue");
            // Resumes running but leaves any lock in place; lockMoving(false) is still needed
            // before it moves.
            isStarted = true;
        }
		
		void OnGameEnded()
		{
			isStarted=false;
		}

        public void lockMoving(bool locked)
        {
            this.locked = locked;
        }

        void Update()
        {
            if (!isStarted || locked)
            {
                return;
            }
            transform.Translate (Vector3.forward * GameManager.gameSpeed * Time.smoothDeltaTime);
        }
    }
}
