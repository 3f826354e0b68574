/*
 * Example ScriptableObject with serialized fields of several types. It is created from the
 * editor's Create menu under Skeleton/CreateSampleAsset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.App.Sample
{
    [CreateAssetMenu(menuName = "Skeleton/CreateSampleAsset")]
    public class SampleAsset : ScriptableObject
    {
        public string TextSample;
        public int IntSample;
        public float FloatSample;
        /// <summary>
        /// A nested enum, serialized through EnumSample.
        /// </summary>
        public enum SampleType
        {
            Sample1,
            Sample2,
            Sample3,
            Sample4
        }
        public SampleType EnumSample;
        public List<Vector3> ListVec;
        public Vector2 Vec2;
    }
}
