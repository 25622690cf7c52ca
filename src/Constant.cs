using UnityEngine;

public class Constant
{
	internal static readonly string SERVER_IP = "203.0.113.10";
	internal static readonly int SERVER_BATEL_PORT = 8787;
	//warn: update PingTest
	internal static readonly string SERVER_WS_DOMAIN = "ws://" + SERVER_IP + ":" + SERVER_BATEL_PORT + "/rfws";
	internal static readonly string ROOM_ID = "TankIONO1";
	internal static readonly int LEVEL_UP_REWARD_ATTR_POINT = 1;
	internal static readonly float HP_SHOW_ALERT_INTERVAL = 0.1f;
	internal static readonly float REMOTE_PLAYER_SHOW_HP_TIME = 5f;

	//Needs I18N
	internal static readonly string I18N_ARE_YOU_DELETE = "ARE_YOU_DELETE";
	internal static readonly string I18N_ULTB = "Unable to leave the battle";

	internal static readonly float VERSION_NAME = 3.03f;

	internal static readonly string I18N_KILL_ONE = " {0} kill ";
	internal static readonly string I18N_KILL_BROADCAST = " <color=#ffffffff> {0} </color> kill <color=#c0c0c0ff>{1}</color>  <color=#00ffffff> {2} Kills </color>";
	internal static readonly float CONTINUOUS_KILL_TIME = 15;


	// UnityEngine.Ad Value
	internal static readonly string UNITY_ANDROID_ADS_INIT_KEY = "YOUR_UNITY_ANDROID_GAME_ID";
	internal static readonly string UNITY_IOS_ADS_INIT_KEY = "YOUR_UNITY_IOS_GAME_ID";
	internal static readonly string UNITY_ADS_DEFAULT_NAME = "defaultZone";
	internal static readonly string UNITY_ADS_NAME = "rewardedVideoZone";

#if UNITY_EDITOR
	internal static readonly bool UNITY_ADS_TEST_ENABLE = false;
#else
	internal static readonly bool UNITY_ADS_TEST_ENABLE = false;
#endif

	internal static readonly int MOBILE_HELLO_AD_RATE = 2;
	internal static readonly float VIDEO_AD_WAIT_TIME = 10 * 60;
	internal static readonly int REWARD_EXP = 1000;

	internal static readonly string ABOUT_ME_URL = "http://game.example";
	internal static readonly string GOOGLE_PLAY_SELF_URL = "https://play.google.com/store/apps/details?id=com.drabetix.xgunio";
	internal static readonly string IOS_STORE_SELF_URL = "https://itunes.apple.com/us/app/xgun.io/id1143754110";
	internal static readonly string DESKTOP_INSTALL_URL = "http://blog.example/desktop-installer.html";

	internal static readonly int MAX_PLAYER_ATTR_VALUE = 22;
	internal static readonly int MAX_CONTINIOUS_COUNT = 6;
}
