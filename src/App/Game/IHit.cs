/*
 * Contract for objects that react to hits; HitParam is a mutable class, so implementers report
 * their result by writing Status and Vitality back into it.
 */
using UnityEngine;

namespace UnityGame.App.Game
{
    public interface IHit
    {
        void OnHit(HitParam param);
        int GetPriority();
    }

    public class HitParam
    {
        public HitStatus Status { get; set; }
        
        public int Vitality { get; set; }

        public Vector2 Dir { get; set; }
        public Vector2 Velocity { get; set; }
        public Vector2 Pos { get; set; }
    }
}
