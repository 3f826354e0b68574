/*
 * Tag strings grouped by area. Game and Clear build theirs from a private prefix, so Game.Rope is
 * "Game/Rope" and Clear.Back is "Clear/Back".
 */
namespace UnityGame.App
{
    public class Tag
    {
        /// <summary>
        /// Camera and Controller match Unity's built-in MainCamera and GameController tags.
        /// </summary>
        public const string Camera = "MainCamera";
        public const string Controller = "GameController";

        public class Game
        {
            private const string Prefix = "Game/";
            /// <summary>
            /// ロープ
            /// </summary>
            public const string Rope = Prefix + "Rope";
            /// <summary>
            /// ナイフ
            /// </summary>
            public const string Knife = Prefix + "Knife";
            public const string Net = Prefix + "Net";
        }

        public class Clear
        {
            private const string Prefix = "Clear/";
            /// <summary>
            /// 戻るボタン
            /// </summary>
            public const string Back = Prefix + "Back";
            /// <summary>
            /// 次へボタン
            /// </summary>
            public const string Next = Prefix + "Next";
        }
    }
}
