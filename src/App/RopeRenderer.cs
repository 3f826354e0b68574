/*
 * Moves a LineRenderer's points with this object. Start copies the initial points, and then every
 * frame it sets each point to its stored position plus the transform's offset.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;

namespace UnityGame.App
{
    /// <summary>
    /// Lineにアタッチしてロープ描画
    /// </summary>
    public class RopeRenderer : MonoBehaviour
    {
        private void Start()
        {
            var renderer = GetComponent<LineRenderer>();
            var defaultPos = Vector3.zero;
            var linePositions = new Vector3[renderer.positionCount];
            renderer.GetPositions(linePositions);
            var defaultLinePos = linePositions.ToList();
            this.UpdateAsObservable().Subscribe(_ =>
            {
                // defaultPos is zero, so the shift is the full world position; for example, an
                // object at (1, 2, 0) moves a stored point (0, 0, 0) to (1, 2, 0).
                var sub = this.transform.position - defaultPos;
                var index = 0;
                defaultLinePos.ForEach(x => linePositions[index++] = x + sub);
                renderer.SetPositions(linePositions);
            });
            // The renderer is switched on only after the per-frame update is subscribed.
            renderer.enabled = true;
        }
    }
}
