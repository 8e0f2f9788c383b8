// Stands in for the AdBuddiz ad SDK: no ad is cached or shown.
/// <summary>The ad SDK's calls; none shows anything.</summary>
public static class AdBuddizBinding
{
    public static void cacheAds()
    {
    }

    public static void showAd()
    {
    }

    public static void showToast(string text)
    {
    }
}
