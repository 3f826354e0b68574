/*
 * Variant whose Disable override deactivates its own GameObject, matching the base behaviour.
 */
using UnityEngine;

namespace UnityGame.App.Game.CDO
{
    public class GameobjectDisable : CutDisableObject
    {
        protected override void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
