using UnityEngine;
using Loader;

/// <summary>
/// Receives the Tapjoy plugin callbacks. Each public method is invoked by its name, so renaming one
/// silently stops its events. Most handlers only log; the ad-loaded handlers also show the ad.
/// </summary>
public class STapJoyScript : MonoBehaviour {

	//Its good practice to make this reference readily accessible
	public static GameObject CurrentTapJoyReceiver;

    // Use this for initialization
	void Start ()
    {
        // Called first because every handler below logs through TLoggerUnity.m_This.
        TLoggerUnity.GetSingleton();

		//Make our current GameObject readily accessible
		CurrentTapJoyReceiver = gameObject;
		// Kept alive across scene loads so the plugin's callbacks still find this receiver after a
		// scene change.
		DontDestroyOnLoad(CurrentTapJoyReceiver);
		
		if(Application.platform == RuntimePlatform.Android){
			// On Android the plugin calls into Java through JNI, so the current thread is attached
			// to the Java VM before any plugin call.
			AndroidJNI.AttachCurrentThread();
		}

        //Turning on Tapjoy logging for testing purposes
		TapjoyPlugin.EnableLogging(true);
		
		// Callbacks are sent as Unity messages to the GameObject with this name, so the object
		// carrying this script must be named exactly that.
		TapjoyPlugin.SetCallbackHandler("TapJoyReceiver");

        TLoggerUnity.m_This.Log(-1, () => "TapjoyConnect!");
		TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
        // Banner refresh is automatic, and loaded banners are shown from DisplayAdLoaded at the
        // size set next.
        TapjoyPlugin.EnableDisplayAdAutoRefresh(true);
	    TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_640X100);
	}

	//Handle this message in whichever Scene you display the offerwall
	//Sent when Tapjoy successfully connects (Android Only)
	public void TapjoyConnectSuccess(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapjoyConnectSuccess: " + message);
	}
	
	//Handle this message in whichever Scene you display the offerwall
	//Sent when Tapjoy fails to connect (Android Only)	
	public void TapjoyConnectFail(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapjoyConnectFail: " + message);
	}
	
	//Sent when Tapjoy successfully retrieves the **points** currency balance
	public void TapPointsLoaded(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapPointsLoaded: " + message);
	}
	
	//Sent when Tapjoy fails to retrieve the **points** currency balance
	public void TapPointsLoadedError(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapPointsLoadedError: " + message);
	}
	
	//Sent when Tapjoy successfully spends the **points** currency
	public void TapPointsSpent(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapPointsSpent: " + message);
	}
	
	//Sent when Tapjoy fails to spend the **points** currency
	public void TapPointsSpendError(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapPointsSpendError: " + message);
	}
	
	//Sent when Tapjoy successfully awards **points** currency
	public void TapPointsAwarded(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapPointsAwarded: " + message);
	}
	
	//Sent when Tapjoy fails to award **points** currency
	public void TapPointsAwardError(string message){
        TLoggerUnity.m_This.Log(-1, () => "TapPointsAwardError: " + message);	
	}

	//Handle this message in whichever Scene you display the offerwall
	//Sent when Tapjoy successfully awards the user custom currency
	public void CurrencyEarned(string message){
        TLoggerUnity.m_This.Log(-1, () => "CurrencyEarned: " + message);
		//Tapjoy provides a Tapjoy-styled notification alert when
		//the user earns custom virtual currency. Calling this
		//function is optional. You can implement your own alert
		//if you wish.
		TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
	}

	//Handle this message in whichever Scene you display a full-screen ad, or "banner"
	//Sent when a Tapjoy full-screen ad is successfully loaded
	//This message will automatically display the banner, so no need for you to call ShowFullScreenAd
	public void FullScreenAdLoaded(string message){
        TLoggerUnity.m_This.Log(-1, () => "FullScreenAdLoaded: " + message);
        TapjoyPlugin.ShowFullScreenAd();
	}
	
	//Sent when a Tapjoy full-screen ad fails to load
	public void FullScreenAdError(string message){
        TLoggerUnity.m_This.Log(-1, () => "FullScreenAdError: " + message);
	}

	//Handle this message in whichever Scene you preload a daily reward ad
	//Sent when the reward has been sucessfully preloaded
	//This message will automatically display the daily reward, so no need for you to call ShowDailyRewardAd
	public void DailyRewardAdLoaded(string message){
        TLoggerUnity.m_This.Log(-1, () => "DailyRewardAd: " + message);
        TapjoyPlugin.ShowDailyRewardAd();
	}
	
	//Sent when Tapjoy's daily reward fails to preload
	public void DailyRewardAdError(string message){
        TLoggerUnity.m_This.Log(-1, () => "DailyRewardAdError: " + message);
	}

    /// <summary>
    /// Shows the banner as soon as it arrives, at the size set in Start.
    /// </summary>
    public void DisplayAdLoaded(string message)
    {
        TLoggerUnity.m_This.Log(-1, () => "DisplayAdLoaded: " + message);
        TapjoyPlugin.ShowDisplayAd();
    }

    /// <summary>
    /// A failed banner is only logged.
    /// </summary>
    public void DisplayAdError(string message)
    {
        TLoggerUnity.m_This.Log(-1, () => "DisplayAdError: " + message);
    }

	//Sent when a video begins playing
	public void VideoAdStart(string message){
        TLoggerUnity.m_This.Log(-1, () => "VideoAdStart: " + message);
	}
	
	//Sent when Tapjoy fails to play a video ad
	public void VideoAdError(string message){
        TLoggerUnity.m_This.Log(-1, () => "VideoAdError: " + message);
	}
	
	//Sent when a video completes playing
	//Note that this callback will also be called
	//in cases where a Tapjoy video was cached by Tapjoy, but not 
	//actually played (such as through a 'Maybe later' earn currency button)
	public void VideoAdComplete(string message){
        TLoggerUnity.m_This.Log(-1, () => "VideoAdComplete: " + message);
	}
}
