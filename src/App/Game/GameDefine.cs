using System;
using UnityEngine;

namespace UnityGame.App.Game
{
    public interface ICut
    {
        /// <summary>
        /// Emits the object that was cut.
        /// </summary>
        IObservable<GameObject> OnCutObservable();
    }

    /// <summary>
    /// Outcome of a knife hit. Fine (nothing happened) must stay first: a new HitParam is Fine.
    /// </summary>
    public enum HitStatus
    {
        Fine,
        Stick,
        Dissapear,
        Rebound,
        StickDissapear,
    }

    public enum RopeAttr
    {
        Cut,
        Hard,
    }

    public enum RopeMode
    {
        Normal,
        InvalidAfterCutting,
    }

    public enum RopeChainFreeze
    {
        None,
        HeadRotZ,
    }
}
