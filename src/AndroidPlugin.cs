/*
 * Bridges Unity code to a Java class on Android. Static wrappers forward each call by method name
 * to the static methods of UnityCall through the shared JNIclass handle, and the public instance
 * methods take single-string callbacks. When used as a component, Start attaches the thread,
 * creates that handle and switches to full screen, then loads the "Loader" scene additively in a
 * coroutine. Purchase callbacks are routed by GameObject name to a PurchaseController, other
 * callbacks parse JSON through MiniJSON, and wrappers with a return type read the Java method's
 * return value synchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Static bridge to the Java class com.brarozo.services.UnityCall. Every static call goes through
/// JNIclass, so none works until init() has run.
/// </summary>
public class AndroidPlugin : MonoBehaviour {
	
	/// <summary>
	/// Holds the pending additive load of the "Loader" scene, which LoadLoaderScene starts.
	/// </summary>
	private AsyncOperation loaderSceneLoad;
	
	private static string TAG = "BrarozoServices: ";

	private static string[] SENDER_IDS = new string[] { "YOUR_SENDER_ID" };
	
	public static int TIME_HOUR = 10;
	
	
	public static int TIME_MINUTE = 12;
	
	
	public static int TIME_SECOND = 13;

	/// <summary>
	/// Null until init runs, and shared by every static wrapper; each call looks up the Java method
	/// by the given name and argument types.
	/// </summary>
	public static AndroidJavaClass JNIclass = null;

	#region UNITY MONODEV
	
	void Start()
	{
		// init runs before loadGame, so JNIclass is set before the Loader scene starts loading.
		init();
		loadGame();
	}
	#endregion

	#region PLUGIN CORE METHODS
	public static void init() {
		// Attaches the calling thread to the Java VM, which the JNI calls made from it require.
		AndroidJNI.AttachCurrentThread();
		JNIclass = new AndroidJavaClass("com.brarozo.services.UnityCall");
		Screen.fullScreen = true;
	}
	
	void loadGame() {
		StartCoroutine(LoadLoaderScene());
	}
	
	IEnumerator LoadLoaderScene()
	{
		// Additive loading keeps the current scene, and this component with it, while Loader is
		// added; yielding the operation resumes the coroutine only once loading has finished.
		loaderSceneLoad = Application.LoadLevelAdditiveAsync("Loader");
		yield return loaderSceneLoad;
	}
	#endregion

    #region CALLBACKS
	/// <summary>
	/// Each purchase callback finds the GameObject named BrarozoInAppPurchaseController at call
	/// time and passes the string on unchanged. That object, carrying a PurchaseController, must
	/// exist whenever a callback arrives, or Find returns null and the call throws.
	/// </summary>
	public void _loadInAppPurchasesCallbackOK(string data) {
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<Brarozo.InAppPurchase.PurchaseController>().LoadInAppPurchasesCallbackOK(data);
	}

	public void _loadInAppPurchasesCallbackError(string data) {
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<Brarozo.InAppPurchase.PurchaseController>().LoadInAppPurchasesCallbackError(data);
	}

	public void _buyPurchaseCallbackFailed(string data) {
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<Brarozo.InAppPurchase.PurchaseController>().BuyPurchaseCallbackFailed(data);
	}

	public void _buyPurchaseCallbackNotVerified(string data) {
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<Brarozo.InAppPurchase.PurchaseController>().BuyPurchaseCallbackNotVerified(data);
	}

	public void _buyPurchaseCallbackBought(string data) {
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<Brarozo.InAppPurchase.PurchaseController>().BuyPurchaseCallbackBought(data);
	}

	public void _buyPurchaseCallbackCancelled(string data) {
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<Brarozo.InAppPurchase.PurchaseController>().BuyPurchaseCallbackCancelled(data);
	}

	public void _addTextPopup(string text) {
	}

	public void _addOkCancelPopup(string data) {
		Debug.Log("_showOkCancelPopup called: " + data);
		// Expects data to be a JSON object that holds both "text" and "onOk". The values are read
		// with ToString, so neither key may be missing or null.
		Dictionary<string, object> dict = AndroidTools.dataFromJson(data);
		object text = null;
		object onOk = null;
		string popupText = string.Empty;
		string onOkValue = string.Empty;
		dict.TryGetValue("text", out text);
		dict.TryGetValue("onOk", out onOk);
		popupText = text.ToString();
		onOkValue = onOk.ToString();
	}

	public void OnMessage(string message)
	{
		// The as cast gives null rather than an exception when the top level of the message is not
		// a JSON object.
		Dictionary<string, object> dict = Json.Deserialize(message) as Dictionary<string, object>;
	}
	
	public void OnError(string errorId)
	{
	}
	
	public void OnRegistered(string registrationId)
	{
	}
	
	public void OnUnregistered(string registrationId)
	{
	}
	
	public void OnDeleteMessages(string total)
	{
	}
	#endregion

    #region NOTIFICATIONS
    /// <summary>
    /// The three overloads send four, three or one argument. The Java class needs a static
    /// _setNotification with each matching signature, since the call is resolved by argument types.
    /// </summary>
    public static void setNotification(int time, int type, string msg, int id) {
		JNIclass.CallStatic("_setNotification", time, type, msg, id);
    }
	
    public static void setNotification(int time, int type, string msg) {
		JNIclass.CallStatic("_setNotification", time, type, msg);
    }
	
    public static void setNotification(string msg) {
		JNIclass.CallStatic("_setNotification", msg);
    }
	#endregion

	#region NATIVE CALLS
	public static void showAchievementDialog() {
		JNIclass.CallStatic("_showAchievementDialog");
	}
	
	public static void showLeaderboardsDialog(string name) {
		JNIclass.CallStatic("_showLeaderboardsDialog", name);
	}
	
	public static void showAllLeaderboardsDialog() {
		JNIclass.CallStatic("_showAllLeaderboardsDialog");
	}

    public static void sendGift() {
        JNIclass.CallStatic("_sendGift");
    }
	
	public static void unlockAch(string achievementId, float percent) {
		JNIclass.CallStatic("_unockAch", achievementId, percent);
	}
	
	public static void updateLeaderboard(int score, string name) {
		JNIclass.CallStatic("_updateLeaderboard", score, name);
	}
	
	public static void handleLoginClick() {
		JNIclass.CallStatic("_handleLoginClick");
	}
	
	public static void buyProduct(string sku) {
		JNIclass.CallStatic("_buyProduct", sku);
	}
	
	public static void initRegisteredProductIdentifiers() {
		JNIclass.CallStatic("_initRegisteredProductIdentifiers");
	}
	
	public static void loadInAppPurchases() {
		JNIclass.CallStatic("_loadInAppPurchases");
	}
	
	public static void registerProductIdentifier(string productIdentifier, bool isConsumable) {
		JNIclass.CallStatic("_registerProductIdentifier", productIdentifier, isConsumable);
	}
	
	public static void restoreCompletedTransactions() {
		JNIclass.CallStatic("_restoreCompletedTransactions");
	}
	
	public static void setPlayerID(string id) {
		JNIclass.CallStatic("_setPlayerID", id);
	}
	
	/// <summary>
	/// The type argument of CallStatic must match the Java method's return type, here int; the same
	/// holds for the string and bool readers below.
	/// </summary>
	public static int loadQualitySettings() {
		return JNIclass.CallStatic<int>("_loadQualitySettings");
	}
	
	public static void saveQualitySettings(int quality) {
		JNIclass.CallStatic("_saveQualitySettings", quality);
	}
	
	public static void saveToPrefs(string field, string data) {
		JNIclass.CallStatic("_saveToPrefs", field, data);
	}
	
	public static string loadFromPrefs(string field) {
		return JNIclass.CallStatic<string>("_loadFromPrefs", field);
	}
	
	public static void saveToDefaultPrefs(string field, string data) {
		JNIclass.CallStatic("_saveToDefaultPrefs", field, data);
	}
	
	public static string loadFromDefaultPrefs(string field) {
		return JNIclass.CallStatic<string>("_loadFromDefaultPrefs", field);
	}
	
	public static void cancelNotification(int id) {
		JNIclass.CallStatic("_cancelNotification", id);
	}
	
	public static string getPurchaseDataURL() {
		return JNIclass.CallStatic<string>("_getPurchaseDataURL");
	}
	
	public static void logAnalyticsEvent(string type, Dictionary<string, object> data) {
		// The dictionary crosses to Java as a JSON string built by MiniJSON, so its values must be
		// types that serializer handles.
		JNIclass.CallStatic("_logAnalyticsEvent", type, AndroidTools.dataToJson(data));
	}
	
	public static void showInterstitial() {
		JNIclass.CallStatic("_showInterstitial");
	}
	
	public static void showExitPopup() {
		JNIclass.CallStatic("_showExitPopup");
	}
	
	public static void showErrorDialog(string msg, bool kill) {
		JNIclass.CallStatic("_showErrorDialog", msg, kill);
	}
	
	/// <summary>
	/// score travels as a Java long, so the Java method must take a long in that position.
	/// </summary>
	public static void getNextFriend(long score, string leaderboard) {
		JNIclass.CallStatic("_getNextFriend", score, leaderboard);
	}
	
	public static string getAppDataPath() {
		return JNIclass.CallStatic<string>("_getAppDataPath");
	}
	
	public static bool getQualityAutodetect() {
		return JNIclass.CallStatic<bool>("_getQualityAutodetect");
	}
	
	public static void saveImageToPhotoAlbum(string path) {
		JNIclass.CallStatic("_saveImageToPhotoAlbum", path);
	}
	
	public static string getStoreType() {
		return JNIclass.CallStatic<string>("_getStoreType");
	}
	public static string getAdvertisingID() {
		return JNIclass.CallStatic<string>("_getAdvertisingID");
	}
	
	public static string getPlayerID() {
		return JNIclass.CallStatic<string>("_getPlayerID");
	}
	
	public static string getPlayerName() {
		return JNIclass.CallStatic<string>("_getPlayerName");
	}
	
	public static void resetImmersive() {
		JNIclass.CallStatic("_resetImmersive");
	}
	public static void universalCall(string methodName){
		// Calls a static Java method with no arguments by its exact name. The name is passed
		// unchanged, so it needs the same underscore prefix that the wrappers above add.
		JNIclass.CallStatic(methodName);
	}
	#endregion
	
	public static string getDeviceID() {
		return JNIclass.CallStatic<string>("_getDeviceID");
	}

	public static void RegisterGCMID() {
	}
	
	/// <summary>
	/// Like every other wrapper, this throws if called before init, because JNIclass is still null.
	/// </summary>
	public static bool getTVEnabled() {
		return JNIclass.CallStatic<bool>("_getTVEnabled");
	}
}
