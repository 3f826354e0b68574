/*
 * SDK identifiers as constants; AdIronSource is the app key that AdIronSource passes to
 * IronSource.Agent.init.
 */
namespace UnityGame.App
{
    public class DefineSdk
    {
        public const string AppleId = "YOUR_APPLE_APP_ID";
        public const string AdIronSource = "YOUR_IRONSOURCE_APP_KEY";
        public const string AppsFlyerDevKey = "";
        public const string TenjinApiKey = "YOUR_TENJIN_API_KEY";
    }
}
