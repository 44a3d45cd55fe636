/*
 * Plain data holders: axis-aligned bounds, triangles, section line ends, CT pixel pairs, nerve
 * canal points and abutment exception ranges. The structs are copied by value. NerveCanalValue and
 * AbutmentExceptionInfo are classes, so they are shared by reference and start from zero vectors,
 * zeros and an empty file name.
 */
using UnityEngine;

namespace SysaTix.Core.Defines
{
    public struct BOUND_BOX
    {
        public float fMinX, fMaxX;
        public float fMinY, fMaxY;
        public float fMinZ, fMaxZ;
    }

    public struct BaseTriangle
    {
        public Vector3 pos_0, pos_1, pos_2;
    }

    /// <summary>
    /// A cut line segment in the frame of a CT section plane
    /// </summary>
    public struct SectionLinePosition
    {
        public Vector3 vStartPos, vEndPos;
    }

    public struct CTPixelValue
    {
        public byte type;
        public byte pixel;
    }

    public class NerveCanalValue
    {
        public Vector3 position = Vector3.zero;
        public Vector3 axisDir = Vector3.zero;
        public Vector2 panoramaPos = Vector2.zero;
        public Vector2 planePos = Vector2.zero;
        public Vector2 sectionPos = Vector2.zero;
        public float diameter = 0.0f;
        public float radius = 0.0f;
        public float angle = 0.0f;
    }

    public class AbutmentExceptionInfo
    {
        public float diameterMin = 0.0f;
        public float diameterMax = 0.0f;
        public string fileName = string.Empty;
    }
}
