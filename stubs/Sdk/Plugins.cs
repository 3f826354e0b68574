// Stand-in for the device's native plugin (UnityGame.Utility.Plugins): settings from environment variables; keeps what it was given.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityGame.Utility
{
    public static class Plugins
    {
        public sealed record Notification(int DelaySeconds, string Title, string Message, int Badge);

        public static readonly Dictionary<int, Notification> PendingNotifications = new Dictionary<int, Notification>();
        public static readonly List<(string Text, string ImagePath)> Shared = new List<(string Text, string ImagePath)>();
        public static readonly List<string> ReviewPages = new List<string>();
        public static readonly List<string> SavedPictures = new List<string>();

        public static float GetDensity() => ReadSetting("GAME_DENSITY");
        public static float GetScreenScale() => ReadSetting("GAME_SCREEN_SCALE");

        public static void SendLocalNotification(int delaySeconds, int id, string title, string message, int badge)
        {
            PendingNotifications[id] = new Notification(delaySeconds, title, message, badge);
        }

        public static void CancelLocalNotification(int id) => PendingNotifications.Remove(id);
        public static void ShareText(string text) => Shared.Add((text, null));
        public static void ShareTextAndImage(string text, string imagePath) => Shared.Add((text, imagePath));
        public static void ShowReviewPage(string appId) => ReviewPages.Add(appId);
        public static void SavePictureToGallery(string path) => SavedPictures.Add(path);

        internal static void ResetStub()
        {
            PendingNotifications.Clear();
            Shared.Clear();
            ReviewPages.Clear();
            SavedPictures.Clear();
        }

        private static float ReadSetting(string name)
        {
            return float.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 1f;
        }
    }
}
