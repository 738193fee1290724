namespace Evvezo.Utils
{
    /// <summary>
    /// How a rewarded video ended.
    /// </summary>
    public enum RewardVideoResult
    {
        FINISH_REWARD_ADS,
        SKIP,
        ERROR,
        TIME_OUT,
    }
}
