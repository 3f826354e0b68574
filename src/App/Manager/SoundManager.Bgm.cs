namespace UnityGame.App.Manager
{
    //==================================================
    //
    //  SoundManager (Bgm)
    //
    //==================================================

    public partial class SoundManager
    {
        //==================================================
        //
        //  Enum
        //
        //==================================================

        public enum Bgm
        {
            /// <summary>
            /// Order matters: values are passed as integer indexes to the base BGM list.
            /// </summary>
            Main,
        }
    }
}
