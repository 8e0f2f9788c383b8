// Stands in for the Giftiz reward SDK: its button stays invisible and nothing is rewarded.
/// <summary>The reward SDK's calls; its button is never shown.</summary>
public static class GiftizBinding
{
    /// <summary>How the SDK's button is to be drawn.</summary>
    public enum GiftizButtonState
    {
        INVISIBLE,
        NAKED,
        BADGE,
        WARNING
    }

    public static GiftizButtonState giftizButtonState
    {
        get { return GiftizButtonState.INVISIBLE; }
    }

    public static void buttonClicked()
    {
    }

    public static void missionComplete()
    {
    }
}
