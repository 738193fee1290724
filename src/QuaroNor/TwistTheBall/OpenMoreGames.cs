/*
 * Opens one fixed external web page when its click handler fires.
 */
using UnityEngine;

namespace QuaroNor.TwistTheBall
{
    public class OpenMoreGames : MonoBehaviour
    {
        public void OnClicked()
        {
            Application.OpenURL("http://moregames.example/");
        }
    }
}
