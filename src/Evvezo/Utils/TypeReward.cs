namespace Evvezo.Utils
{
    /// <summary>
    /// What a watched rewarded video pays out.
    /// </summary>
    public enum TypeReward
    {
        Ruby,
    }
}
