namespace UnityGame.Core
{
    public enum GameStatus
    {
        Init,
        Play,
        Clear,
        GameOver,
    }

    /// <summary>
    /// Scene flow: PreLoad, Loaded and Showed when a scene is loaded; Hide and Hidden when going
    /// back to one already loaded.
    /// </summary>
    public enum SceneEvent
    {
        PreLoad,
        Loaded,
        Showed,
        Hide,
        Hidden,
    }

    public interface IID
    {
        int GetID();
    }
}
