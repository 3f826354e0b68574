/*
 * Builds a mesh from the assigned sprite's geometry and draws it with the sprite texture through a
 * property block. Every frame it writes packed shine parameters into the mesh's second UV channel.
 * Start computes each vertex's height once. That height runs along a direction rotated by
 * _Rotation about (0.5, 0.5) and is clamped to 0..1. The per-frame update packs that height with
 * softness, width and brightness into uv2.x, and packs a one-second looping timer with highlight
 * into uv2.y. ShinyUI reuses the static packers.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UnityGame.App.Effect
{
    public class Shiny : MonoBehaviour
    {
        #region Editor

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

        /// <summary>
        /// Must be assigned before Start, in the inspector or through MainTex, because Start reads
        /// its texture, vertices, uv and triangles once.
        /// </summary>
        [SerializeField]
        private Sprite _MainTex;

        #endregion

        #region UnityCallback

        private void Start()
        {
            MeshRenderer mr = GetComponent<MeshRenderer>();

            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            mpb.SetTexture("_MainTex", _MainTex.texture);
            mr.SetPropertyBlock(mpb);

            Mesh mesh = new Mesh();
            mesh.vertices = _MainTex.vertices.Select(x => (Vector3)x).ToArray();
            mesh.uv = _MainTex.uv;
            mesh.triangles = _MainTex.triangles.Select(x => (int)x).ToArray();

            float[] normalizedPos = new float[mesh.vertices.Length];
            Vector3 pivot = new Vector3(0.5F, 0.5F, 0F);
            // Moves to the pivot, rotates about Z, then moves back. With _Rotation 0 the matrix is
            // identity. With 90, the vertex (1, 0.5) maps to (0.5, 1), so its height becomes 1.
            Matrix4x4 mat = Matrix4x4.TRS(pivot, Quaternion.Euler(0F, 0F, _Rotation), Vector3.one)
                            * Matrix4x4.Translate(-pivot);

            Enumerable.Range(0, mesh.vertices.Length).ToList().ForEach(i =>
            {
                // Heights outside 0..1 after rotation are clamped, so they pack into the 6-bit
                // field without spilling.
                normalizedPos[i] = Mathf.Clamp01((mat * new Vector4(
                    mesh.vertices[i].x,
                    mesh.vertices[i].y,
                    mesh.vertices[i].z,
                    1F
                )).y);
            });

            // Allocated once and rewritten each frame, then reassigned to mesh.uv2 so the mesh
            // receives the new values.
            Vector2[] uv2 = new Vector2[mesh.vertices.Length];
            float timer = 0F;

            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    // Wraps into [0, 1), so the sweep repeats every second. For example, 0.98 plus
                    // 0.05 gives 0.03.
                    timer = Mathf.Repeat(timer + Time.deltaTime, 1F);

                    Enumerable.Range(0, mesh.vertices.Length).ToList().ForEach(i =>
                    {
                        uv2[i].x = PackToFloat(
                            normalizedPos[i],
                            _Softness,
                            _Width,
                            _Brightness
                        );
                        uv2[i].y = PackToFloat(timer, _Highlight);
                    });

                    mesh.uv2 = uv2;
                });

            GetComponent<MeshFilter>().sharedMesh = mesh;
        }

        #endregion

        #region Static

        /// <summary>
        /// Quantizes each 0..1 input to 6 bits (0..63) and places w, z, y, x from high to low in 24
        /// bits, which a float holds exactly. For example, w = 1 alone gives 63 &lt;&lt; 18 =
        /// 16515072.
        /// </summary>
        public static float PackToFloat(float x, float y, float z, float w)
        {
            return
                (Mathf.FloorToInt(w * 63) << 18) + (Mathf.FloorToInt(z * 63) << 12) + (Mathf.FloorToInt(y * 63) << 6) + (Mathf.FloorToInt(x * 63));
        }
        /// <summary>
        /// Two 12-bit fields, with y in the high half. For example, x = 0.5 and y = 1 give 2047 +
        /// (4095 &lt;&lt; 12) = 16775167.
        /// </summary>
        public static float PackToFloat(float x, float y)
        {
            return (Mathf.FloorToInt(y * 4095) << 12) + Mathf.FloorToInt(x * 4095);
        }

        #endregion

        #region Public

        /// <summary>
        /// Write-only, and it only has an effect when set before Start.
        /// </summary>
        public Sprite MainTex
        {
            set { _MainTex = value; }
        }

        #endregion

        #region Private

        #endregion
    }
}
