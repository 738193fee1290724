/*
 * After a 0.2 second wait, optionally signs out a signed-in user and copies the debug flag into
 * Constant.DEBUG_MODE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using QuaroNor;

[System.Serializable]
public class Testing : MonoBehaviour
{
    // Use this for initialization
    public bool signOut;
    public bool debug;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.2f);
        if (signOut && User.isSignedIn())
        {
            User.main.onSignOut();
        }

        Constant.DEBUG_MODE = debug;
    }
}
