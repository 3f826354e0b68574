/*
 * A UI mesh effect that writes the same packed shine parameters as Shiny into each vertex's uv1 of
 * a Graphic. Each frame the update advances _Timer by _Speed and marks the vertices dirty, so
 * ModifyMesh runs again and packs the new timer value. Positions are normalized by the rect size
 * and rotated by _Rotation before packing.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.App.Effect
{
    // Imageで輝きエフェクトを再生するスクリプト

    public class ShinyUI : BaseMeshEffect
    {
        #region Editor

        [SerializeField]
        private float _Speed = 1F;
        [SerializeField]
        private float _Interval = 1F;
        [SerializeField, Range(0F, 1F)]
        private float _Width = 0.15F;
        [SerializeField, Range(0.01F, 1F)]
        private float _Softness = 1F;
        [SerializeField, Range(0F, 1F)]
        private float _Brightness = 1F;
        [SerializeField, Range(0F, 1F)]
        private float _Highlight = 1F;
        [SerializeField, Range(0F, 360F)]
        private float _Rotation;

        #endregion

        #region Member

        private float _Timer = 0F;

        #endregion

        #region UnityCallback

        protected override void Start()
        {
            base.Start();

            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    // Wraps over _Interval + 1. Only the 0..1 part sweeps, because ModifyMesh
                    // clamps the timer, so the rest is a pause. With _Speed 1 and _Interval 1, the
                    // sweep lasts 1 s and then holds for 1 s.
                    _Timer = Mathf.Repeat(_Timer + Time.deltaTime * _Speed, _Interval + 1F);

                    graphic.SetVerticesDirty();
                });
        }

        #endregion

        #region BaseMeshEffect

        public override void ModifyMesh(VertexHelper vh)
        {
            Rect rect = graphic.rectTransform.rect;
            UIVertex vertex = new UIVertex();

            Vector3 pivot = new Vector3(0.5F, 0.5F, 0F);
            Vector3 scale = new Vector3(1F / rect.width, 1F / rect.height, 1F);
            // TRS scales first, then rotates about the rect pivot, then adds 0.5. On an unrotated
            // rect with a centred pivot, the bottom edge at -h/2 becomes 0 and the top edge
            // becomes 1.
            Matrix4x4 mat = Matrix4x4.TRS(pivot, Quaternion.Euler(0F, 0F, _Rotation), scale);

            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);

                Vector2 pos = mat * new Vector4(vertex.position.x, vertex.position.y, vertex.position.z, 1F);

                vertex.uv1.x = Shiny.PackToFloat(
                    Mathf.Clamp01(pos.y),
                    _Softness,
                    _Width,
                    _Brightness
                );
                vertex.uv1.y = Shiny.PackToFloat(Mathf.Clamp01(_Timer), _Highlight);

                vh.SetUIVertex(vertex, i);
            }
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
