using UnityEngine;

using Loader;

/// <summary>
/// Persistent listener for the ad SDK: it caches ads once at startup and shows ad load failures as
/// a toast.
/// </summary>
public class AdBuddizListener : MonoBehaviour 
{
    void Start() 
	{
		// thanks to this, Start() will only be called once for the whole game session
		DontDestroyOnLoad(gameObject);

		TLoggerUnity.GetSingleton().Log(-1, () => "AdBuddizListener.OnEnable()");
		AdBuddizBinding.cacheAds();
    }

    public void OnEnable() 
	{
    }

	public void failToLoadAd(string cause)
	{
		TLoggerUnity.GetSingleton().Log(-1, () => "AdBuddizListener.failToLoadAd() cause=" + cause);
		AdBuddizBinding.showToast(cause);
	}
}
