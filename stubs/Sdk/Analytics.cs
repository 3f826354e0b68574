// Stand-in for the analytics SDKs (IGAWorks, Tenjin, Adbrix): no service behind them; they keep what they are sent, in order, in StubLog.
using System.Collections.Generic;

public static class StubLog
{
    public static readonly List<string> Events = new List<string>();

    internal static void Clear()
    {
        Events.Clear();
    }
}

public static class Tenjin
{
    /// <summary>
    /// Makes a new object on each call, whereas the Tenjin SDK keeps one instance per key and hands
    /// that same one back.
    /// </summary>
    public static BaseTenjin getInstance(string apiKey) => new BaseTenjin(apiKey);
}

public sealed class BaseTenjin
{
    private readonly string _ApiKey;

    internal BaseTenjin(string apiKey)
    {
        _ApiKey = apiKey;
    }

    public void Connect() => StubLog.Events.Add("Tenjin.Connect:" + _ApiKey);
}

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static void InitPlugin() => StubLog.Events.Add("Igaworks.InitPlugin");

        public static class Common
        {
            public static void startApplication() => StubLog.Events.Add("Igaworks.startApplication");
            public static void startSession() => StubLog.Events.Add("Igaworks.startSession");
        }
    }
}

namespace UnityGame.Utility
{
    public static class AdbrixUtility
    {
        public static void SendFirstTime(string name) => StubLog.Events.Add("Adbrix.FirstTime:" + name);
        public static void SendRetention(string name) => StubLog.Events.Add("Adbrix.Retention:" + name);
    }
}
