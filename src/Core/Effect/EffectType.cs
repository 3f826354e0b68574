namespace UnityGame.Core.Effect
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
