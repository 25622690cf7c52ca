/*
 * Opens the about page URL and shares the app's store link as plain text through an Android send
 * intent. The instance methods with a trailing underscore only forward to the static ones, so they
 * can be bound from components.
 */
using UnityEngine;

public class IntentUtils : MonoBehaviour {

    public void openAboutMe_() {
        openAboutMe();
    }
    public void shareSelfApp_() {
        shareSelfApp();
    }


    public static void openAboutMe() {
        IntentUtils.openUrl(Constant.ABOUT_ME_URL);
    }

    public static void openUrl(string url) {
        Application.OpenURL(url);
    }


    public static void shareSelfApp() {
        shareLinkeForAndroid();
    }

    /// <summary>
    /// Goes through Unity's Android bridge, so it works only in an Android build; setAction and
    /// putExtra return the Intent, hence Call&lt;AndroidJavaObject&gt;.
    /// </summary>
    private static void shareLinkeForAndroid() {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "XGun.IO  :");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), Constant.GOOGLE_PLAY_SELF_URL);

        //get the current activity
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        //start a new activity named intentObject
        currActivity.Call("startActivity", intentObject);
    }
}
