/*
 * Shows a splash screen for three seconds, then replaces it with the login screen, and handles
 * text callbacks that report init and login results. A login result arrives as JSON, and a zero
 * code marks the session as logged in and moves on to the next scene. A failed login quits the app
 * only if no earlier login succeeded. Escape quits at any time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;

public class UCLoader : MonoBehaviour {

    public static string initData;
    /// <summary>
    /// Static, so it stays set across callbacks and blocks quitting on later failures.
    /// </summary>
    public static bool loggedIn = false;
    public GameObject initialBack;
    public GameObject loginBack;
    public GameObject leftPicture;
    public GameObject rightPicture;

    // Use this for initialization
    void Start () {
        StartCoroutine(Loading());
    }
    
    IEnumerator Loading()
    {
        yield return new WaitForSeconds(3f);
        NGUITools.SetActive(initialBack, false);
		NGUITools.SetActive(loginBack, true);
        NGUITools.SetActive(leftPicture, true);
        NGUITools.SetActive(rightPicture, true);
    }

    void Login()
    {
    }

    void OnInitCallback(string data)
    {
        Debug.Log("OnInitCallback: "+data);
        initData = data;
        Login();
    }

    public static string loginData = null;

    void OnLoginCallback(string data)
    {
        Debug.Log("OnLoginCallback: "+data);
        loginData = data;
        var jdata = (Hashtable)JSON.JsonDecode(data);
        var type = (string)jdata["callbackType"];
        var code = (int)jdata["code"];
        if (code == 0)//success
        {
            loggedIn = true;
            Session.LoadNextSceneAfterPlatformLoader();
        }
        else if (!loggedIn)
        {
            Application.Quit();
        }
    }

    // Update is called once per frame
    void Update () {
		if (Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}
    }

}
