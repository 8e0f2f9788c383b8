// Stands in for the Tapjoy offer-wall SDK: no connection, nothing shown, nothing credited.
using System;

/// <summary>The offer-wall SDK's calls; none shows or credits anything, so no callback is ever sent.</summary>
public static class TapjoyPlugin
{
    public static void EnableLogging(bool enable)
    {
    }

    public static void SetCallbackHandler(string handlerName)
    {
    }

    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
    }

    public static void EnableDisplayAdAutoRefresh(bool enable)
    {
    }

    /// <summary>Takes the game's TapjoyDisplayAdSize value.</summary>
    public static void SetDisplayAdSize(Enum size)
    {
    }

    public static void SetUserID(string userId)
    {
    }

    public static void ShowOffers()
    {
    }

    public static void ShowDisplayAd()
    {
    }

    public static void ShowFullScreenAd()
    {
    }

    public static void ShowDailyRewardAd()
    {
    }

    public static void ShowDefaultEarnedCurrencyAlert()
    {
    }
}
