namespace UnityGame.Extension
{
    // Base.cs imports this namespace; nothing it calls lives here.
    internal static class ExtensionNamespace
    {
    }
}
