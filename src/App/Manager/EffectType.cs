namespace UnityGame.App.Manager
{
    /// <summary>
    /// Effect ids, in the order of EffectSystem's prefab list.
    /// </summary>
    public enum EffectType
    {
        Split,
        Star,
    }
}
