/*
 * Provides stateless geometry helpers: clamping, quaternion normalization, 2D bounds and
 * distances, Catmull-Rom interpolation, and matrices built from a plane's position and direction.
 * GetMatrixOfTransformationWorld picks one matrix builder from the axis and the partial flag. The
 * wide X and Z builders wrap MatrixOfTransformationWorldOnVerticalWidePlane with a translation,
 * and the wide Y builder wraps MatrixOfTransformationWorldOnHorizonWidePlane. IsRotateLimit turns
 * a rotation into a matrix and measures its tilt through GetGradientPlaneAxis, which relies on the
 * clamping and normalization helpers. Every method works only on its arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SysaTix.Core.Defines;

namespace SysaTix.Core.Math
{
    public static class MathEX
    {
        /// <summary>
        /// 쿼터니언 정규화
        /// </summary>
        /// <param name="q"></param>
        /// <returns></returns>
        public static void NormalizeQuaternion(ref this Quaternion q)
        {
            float n =  q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            // Only when the squared length overflows to infinity is the quaternion first divided
            // by its largest absolute component. That brings the component to ±1, so the
            // recomputed sum of squares is finite again.
            if (n > float.MaxValue)
            {
                float h = 1.0f / Mathf.Max(Mathf.Abs(q.x), Mathf.Abs(q.y), Mathf.Abs(q.z), Mathf.Abs(q.w));
                q.x *= h;
                q.y *= h;
                q.z *= h;
                q.w *= h;

                n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            }

            // Multiplying by the reciprocal length gives unit length; for example, (0,0,0,2) has n
            // = 4 and i = 0.5, giving (0,0,0,1).
            float i = 1.0f / Mathf.Sqrt(n);
            q.x *= i;
            q.y *= i;
            q.z *= i;
            q.w *= i;
        }

        /// <summary>
        /// 수치를 제한합니다.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_Value"></param>
        /// <param name="_BoundA"></param>
        /// <param name="_BoundB"></param>
        public static T BoundaryCheckValue<T>(T _Value, T _BoundA, T _BoundB) where T : IComparable
        {
            // The bounds may come in either order, and the smaller one acts as the lower limit.
            // For example, value 5 with bounds (3, 1) returns 3, and value 0 returns 1.
            if (_BoundA.CompareTo(_BoundB) <= 0)
            {
                if (_Value.CompareTo(_BoundA) < 0) return _BoundA;
                else if (_Value.CompareTo(_BoundB) > 0) return _BoundB;
            }
            else
            {
                if (_Value.CompareTo(_BoundB) < 0) return _BoundB;
                else if (_Value.CompareTo(_BoundA) > 0) return _BoundA;
            }
            // Values already inside the range, endpoints included, are returned unchanged.
            return _Value;
        }

        /// <summary>
        /// 수치를 제한합니다.
        /// </summary>
        /// <param name="_Value"></param>
        /// <param name="_BoundA"></param>
        /// <param name="_BoundB"></param>
        public static int BoundaryCheckValue(int _Value, int _BoundA, int _BoundB)
        {
            // Same rule as the generic version, but through int.CompareTo(int) without boxing. The
            // float callers in this class resolve to the generic version.
            if (_BoundA.CompareTo(_BoundB) <= 0)
            {
                if (_Value.CompareTo(_BoundA) < 0) return _BoundA;
                else if (_Value.CompareTo(_BoundB) > 0) return _BoundB;
            }
            else
            {
                if (_Value.CompareTo(_BoundB) < 0) return _BoundB;
                else if (_Value.CompareTo(_BoundA) > 0) return _BoundA;
            }
            return _Value;
        }

        /// <summary>
        /// 경계박스를 확인합니다.
        /// </summary>
        /// <param name="listPath"></param>
        /// <param name="boundBox"></param>
        public static void CheckCropBoundBox(List<Vector2> listPath, ref BOUND_BOX boundBox)
        {
            // A null or empty path leaves boundBox exactly as passed in.
            if (listPath == null || listPath.Count <= 0)
                return;

            // The ±1000 seeds assume coordinates within that range, and the Z limits are set to
            // zero because the path is 2D.
            boundBox.fMinX = 1000.0f;
            boundBox.fMaxX = -1000.0f;
            boundBox.fMinY = 1000.0f;
            boundBox.fMaxY = -1000.0f;
            boundBox.fMinZ = 0f;
            boundBox.fMaxZ = 0f;

            // For example, points (1,2) and (-3,5) give X from -3 to 1 and Y from 2 to 5.
            for (int n = 0; n < listPath.Count; n++)
            {
                boundBox.fMinX = Mathf.Min(listPath[n].x, boundBox.fMinX);
                boundBox.fMaxX = Mathf.Max(listPath[n].x, boundBox.fMaxX);

                boundBox.fMinY = Mathf.Min(listPath[n].y, boundBox.fMinY);
                boundBox.fMaxY = Mathf.Max(listPath[n].y, boundBox.fMaxY);
            }
        }

        /// <summary>
        /// 회전행렬과 주어진 축 방향 회전 각도를 반환합니다.
        /// </summary>
        /// <param name="matrixRotate">회전행렬</param>
        /// <param name="viewAxisDir">뷰축 방향</param>
        /// <returns>회전각도</returns>
        public static float GetGradientPlaneAxis(this Matrix4x4 matrixRotate, AxisDirection viewAxisDir)
        {
            // Z is checked along -forward rather than forward, matching the -forward reference
            // used by the vertical-plane builders below.
            Vector3 vCheckDirX = Vector3.right;
            Vector3 vCheckDirY = Vector3.up;
            Vector3 vCheckDirZ = -Vector3.forward;

            Vector3 vCheckToResultX = Vector3.zero;
            Vector3 vCheckToResultY = Vector3.zero;
            Vector3 vCheckToResultZ = Vector3.zero;

            // MultiplyPoint3x4 also adds the matrix translation, so the input is expected to be a
            // rotation with no offset, as IsRotateLimit builds it. Normalizing afterwards removes
            // any scale.
            vCheckToResultX = matrixRotate.MultiplyPoint3x4(vCheckDirX);
            vCheckToResultY = matrixRotate.MultiplyPoint3x4(vCheckDirY);
            vCheckToResultZ = matrixRotate.MultiplyPoint3x4(vCheckDirZ);

            vCheckToResultX = vCheckToResultX.normalized;
            vCheckToResultY = vCheckToResultY.normalized;
            vCheckToResultZ = vCheckToResultZ.normalized;

            float fAngle = 0f;
            // X and Z measure the rotated X or Z axis against the rotated Y axis, while Y measures
            // the rotated Y axis against the rotated X axis. Any other axis value returns 0.
            switch (viewAxisDir)
            {
                case AxisDirection.DIR_X_AXIS:
                    fAngle = GetGradientPlaneAxis(vCheckToResultX, vCheckToResultY, viewAxisDir);
                    break;
                case AxisDirection.DIR_Y_AXIS:
                    fAngle = GetGradientPlaneAxis(vCheckToResultY, vCheckToResultX, viewAxisDir);
                    break;
                case AxisDirection.DIR_Z_AXIS:
                    fAngle = GetGradientPlaneAxis(vCheckToResultZ, vCheckToResultY, viewAxisDir);
                    break;
            }

            return fAngle;
        }

        /// <summary>
        /// 경사면 체크축 각도를 구하기위한 방향과 축벡터 그리고 축방향을 반환합니다.
        /// </summary>
        /// <param name="viewDir">뷰방향</param>
        /// <param name="axisDir">축방향</param>
        /// <param name="viewAxisDir">뷰축 방향</param>
        /// <returns></returns>
        public static float GetGradientPlaneAxis(Vector3 viewDir, Vector3 axisDir, AxisDirection viewAxisDir)
        {
            Vector3 vCheckDirX = Vector3.right;
            Vector3 vCheckDirY = Vector3.up;

            float fAngle = 0f;
            
            Vector3 vResult = Vector3.zero;
            Vector3 vAxisNoneXZ = Vector3.zero;

            Vector3 vectorAxisDir = Vector3.zero;
            Vector3 vectorCheckAxisDir = Vector3.zero;

            Matrix4x4 rotateMatrix = Matrix4x4.identity;
            Quaternion rotateQuat = Quaternion.identity;

            // Returns a signed angle in radians. IsRotateLimit converts it to degrees before
            // comparing.
            switch (viewAxisDir)
            {
                case AxisDirection.DIR_X_AXIS:
                case AxisDirection.DIR_Z_AXIS:
                    // Projecting viewDir onto the XZ plane and taking the angle back to viewDir
                    // gives its elevation. Clamping the dot to 0..1 keeps that angle within 0..90
                    // degrees.
                    vectorAxisDir.x = viewDir.x;
                    vectorAxisDir.z = viewDir.z;

                    vectorAxisDir = vectorAxisDir.normalized;
                    float fDotValue = Vector3.Dot(viewDir, vectorAxisDir);
                    fDotValue = BoundaryCheckValue(fDotValue, 0f, 1f);
                    float fAngleDeg = Mathf.Rad2Deg * Mathf.Acos(fDotValue);

                    // The horizontal axis perpendicular to the projected direction is the hinge
                    // about which up is tilted to follow the elevation.
                    vAxisNoneXZ = Vector3.Cross(vectorAxisDir, vCheckDirY);
                    vAxisNoneXZ.y = 0f;

                    
                    rotateMatrix = Matrix4x4.identity;
                    rotateQuat = Quaternion.identity;

                    // The sign of viewDir.y picks the tilt direction. At exactly 0 the rotation
                    // stays identity, so vResult is plain up.
                    if (0f < viewDir.y)
                    {
                        rotateQuat = Quaternion.AngleAxis(fAngleDeg, vAxisNoneXZ);
                    }
                    else if (viewDir.y < 0f)
                    {
                        rotateQuat = Quaternion.AngleAxis(-fAngleDeg, vAxisNoneXZ);
                    }

                    NormalizeQuaternion(ref rotateQuat);
                    rotateMatrix.SetTRS(Vector3.zero, rotateQuat, Vector3.one);

                    vResult = rotateMatrix.MultiplyPoint3x4(vCheckDirY);
                    vResult = vResult.normalized;


                    // The roll is the angle between the tilted up and axisDir. Its sign comes from
                    // axisDir's horizontal part along the hinge axis. For example, viewDir (1,0,0)
                    // and axisDir (0,0.707,0.707) give no tilt, hinge (0,0,1), vResult (0,1,0),
                    // dot 0.707 and +π/4.
                    fDotValue = Vector3.Dot(vResult, axisDir);
                    fDotValue = BoundaryCheckValue(fDotValue, -1f, 1f);

                    if ((vAxisNoneXZ.x * axisDir.x + vAxisNoneXZ.z * axisDir.z) >= 0f)
                    {
                        fAngle = Mathf.Acos(fDotValue);
                    }
                    else
                    {
                        fAngle = -Mathf.Acos(fDotValue);
                    }
                    break;
                case AxisDirection.DIR_Y_AXIS:
                    // The Y case projects viewDir onto the XY plane instead, and measures its
                    // angle from up, which is clamped to 0..90 degrees.
                    vectorAxisDir.x = viewDir.x;
                    vectorAxisDir.y = viewDir.y;
                    vectorAxisDir = vectorAxisDir.normalized;

                    float fDotValueY = Vector3.Dot(vCheckDirY, vectorAxisDir);
                    fDotValueY = BoundaryCheckValue(fDotValueY, 0f, 1f);
                    float fAngleDegY = Mathf.Rad2Deg * Mathf.Acos(fDotValueY);

                    Matrix4x4 rotateMatrixY = Matrix4x4.identity;
                    Quaternion rotateQuatY = Quaternion.identity;
                    // The sign of the projection's x picks the turn about forward, and x of 0
                    // leaves it unturned. Right is then turned by the same amount to give the
                    // reference axis.
                    if (vectorAxisDir.x < 0f)
                    {
                        rotateQuatY = Quaternion.AngleAxis(fAngleDegY, Vector3.forward);
                    }
                    else if (0f < vectorAxisDir.x)
                    {
                        rotateQuatY = Quaternion.AngleAxis(-fAngleDegY, Vector3.forward);
                    }

                    NormalizeQuaternion(ref rotateQuatY);
                    rotateMatrixY.SetTRS(Vector3.zero, rotateQuatY, Vector3.one);

                    vectorCheckAxisDir = rotateMatrixY.MultiplyPoint3x4(vCheckDirX);

                    fDotValueY = Vector3.Dot(vectorCheckAxisDir, axisDir);
                    fDotValueY = BoundaryCheckValue(fDotValueY, -1f, 1f);
                    
                    // The sign comes from axisDir.z, and z ≤ 0 counts as positive. For example,
                    // viewDir (0,1,0) and axisDir (0.707,0,-0.707) give reference (1,0,0), dot
                    // 0.707 and +π/4.
                    if (axisDir.z <= 0f)
                    {
                        fAngle = Mathf.Acos(fDotValueY);
                    }
                    else
                    {
                        fAngle = -Mathf.Acos(fDotValueY);
                    }
                    break;
            }

            return fAngle;
        }

        /// <summary>
        /// 경사면 노드 제한 체크
        /// </summary>
        /// <param name="rotate">회전쿼터니언</param>
        /// <param name="axisDir">축방향</param>
        /// <param name="limit">제한각도</param>
        /// <returns></returns>
        public static bool IsRotateLimit(this Quaternion rotate, AxisDirection axisDir, float limit)
        {
            bool isLimit = false;
            switch (axisDir)
            {
                // The Y case checks one tilt. The X and Z cases share a path that checks both the
                // X and the Z tilt, so either one exceeding the limit sets the flag; any other
                // axis returns false.
                case AxisDirection.DIR_Y_AXIS:
                    Matrix4x4 matY = Matrix4x4.identity;
                    matY.SetTRS(Vector3.zero, rotate, Vector3.one);

                    float gradientRadY = MathEX.GetGradientPlaneAxis(matY, AxisDirection.DIR_Y_AXIS);
                    float gradientY = Mathf.Rad2Deg * gradientRadY;
                    // The limit is in degrees and symmetric. For example, limit 30 flags gradients
                    // of -31 or 31 but not exactly 30.
                    if (gradientY < -limit || limit < gradientY)
                    {
                        isLimit = true;
                    }
                    break;
                case AxisDirection.DIR_X_AXIS:
                case AxisDirection.DIR_Z_AXIS:
                    Matrix4x4 matXZ = Matrix4x4.identity;
                    matXZ.SetTRS(Vector3.zero, rotate, Vector3.one);

                    float gradientRadX = MathEX.GetGradientPlaneAxis(matXZ, AxisDirection.DIR_X_AXIS);
                    float gradientRadZ = MathEX.GetGradientPlaneAxis(matXZ, AxisDirection.DIR_Z_AXIS);
                    float gradientX = Mathf.Rad2Deg * gradientRadX;
                    float gradientZ = Mathf.Rad2Deg * gradientRadZ;

                    if (gradientX < -limit || limit < gradientX)
                    {
                        isLimit = true;
                    }

                    if (gradientZ < -limit || limit < gradientZ)
                    {
                        isLimit = true;
                    }
                    break;
            }

            return isLimit;
        }

        

        /// <summary>
        /// Catumull-Rom 보간 계산식입니다.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static Vector3 GetCatmullRomPosition(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Uniform Catmull-Rom polynomial, where t = 0 gives p1 and t = 1 gives p2, and p0 and
            // p3 shape the tangents. For example, x values 0, 1, 2, 3 at t = 0.5 give a = 2, b =
            // 2, c = d = 0 and x = 1.5.
            Vector3 a = 2.0f * p1;
            Vector3 b = p2 - p0;
            Vector3 c = 2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3;
            Vector3 d = -p0 + 3.0f * p1 - 3.0f * p2 + p3;

            Vector3 pos = 0.5f * (a + (b * t) + (c * t * t) + (d * t * t * t));

            return pos;
        }

        /// <summary>
        /// Builds the rotation that turns vA toward vB about their normalized cross product. The
        /// acos of the clamped dot equals the true angle only for unit-length inputs; for example,
        /// right and up give a 90 degree rotation about forward.
        /// </summary>
        public static Matrix4x4 MatrixOfTransformationDirection(Vector3 vA, Vector3 vB)
        {
            Matrix4x4 mCalc = Matrix4x4.identity;

            Vector3 vUnit = Vector3.Cross(vA, vB).normalized;
            float fAngleCos = Vector3.Dot(vA, vB);

            fAngleCos = MathEX.BoundaryCheckValue(fAngleCos, -1f, 1f);

            float fAngle = Mathf.Rad2Deg * Mathf.Acos(fAngleCos);


            Quaternion qRotate = Quaternion.AngleAxis(fAngle, vUnit);
            mCalc = Matrix4x4.TRS(Vector3.zero, qRotate, Vector3.one);

            return mCalc;
        }

        /// <summary>
        /// 꼭지점 간 거리를 구합니다.
        /// </summary>
        /// <param name="vA"></param>
        /// <param name="vB"></param>
        /// <returns></returns>
        public static float DistanceVertexToVertex2D(Vector2 vA, Vector2 vB)
        {
            // Plain Euclidean length; for example, (0,0) to (3,4) gives 5.
            Vector2 vLine = vB - vA;
            return Mathf.Sqrt((vLine.x * vLine.x) + (vLine.y * vLine.y));
        }

        /// <summary>
        /// 꼭지점과 선 간 거리를 구합니다.
        /// </summary>
        /// <param name="vP"></param>
        /// <param name="vL1"></param>
        /// <param name="vL2"></param>
        /// <returns></returns>
        public static float DistanceVertexToLine2D(Vector2 vP, Vector2 vL1, Vector2 vL2)
        {
            // Returns -1 for coincident endpoints, because the line has no direction. A real
            // distance is never negative, so callers can tell the two apart.
            if (vL1 == vL2)
                return -1.0f;

            Vector2 vLine = vL2 - vL1;

            // w is the projection parameter of vP on the infinite line through vL1 and vL2, and it
            // is not clamped to 0..1. The result is therefore the distance to the line, not to the
            // segment; for example, vP (1,1) with line (0,0)-(2,0) gives n = 2, d = 4, w = 0.5,
            // foot (1,0) and distance 1.
            double n = Vector2.Dot((vP - vL1), vLine);
            double d = Vector2.Dot(vLine, vLine);
            double w = n / d;

            float fX = (float)(vL1.x + w * vLine.x);
            float fY = (float)(vL1.y + w * vLine.y);

            return DistanceVertexToVertex2D(vP, new Vector2(fX, fY));
        }

        /// <summary>
        /// X(Y축 회전Left고정혹은 회전)벽면에 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vNormal">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnWidePlaneX(Vector3 vPosition, Vector3 vNormal)
        {
            Matrix4x4 mCalc = Matrix4x4.identity;

            // The sign of the normal's x picks whether the plane's z coordinate enters as -z or
            // +z. For example, position (1,2,3) gives the offset (-3,-2,0) for normal.x ≥ 0 and
            // (3,-2,0) otherwise.
            if (vNormal.x >= 0f)
            {
                mCalc.SetTRS(new Vector3(-vPosition.z, -vPosition.y, 0f)
                    , Quaternion.identity, Vector3.one);
            }
            else
            {
                mCalc.SetTRS(new Vector3(vPosition.z, -vPosition.y, 0f)
                    , Quaternion.identity, Vector3.one);
            }

            Matrix4x4 mTranslationXRotation = MatrixOfTransformationWorldOnVerticalWidePlane(vPosition, vNormal);

            // In the product, the vertical-plane matrix is applied to a point first and this
            // offset afterwards.
            return (mCalc * mTranslationXRotation);
        }

        /// <summary>
        /// Z(Y축 회전Left고정혹은 회전) 벽면에 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vNormal">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnWidePlaneZ(Vector3 vPosition, Vector3 vNormal)
        {
            Matrix4x4 mCalc = Matrix4x4.identity;

            // The offset is (-x,-y,0), so position (1,2,3) gives (-1,-2,0), and it is applied
            // after the vertical-plane matrix.
            mCalc.SetTRS(new Vector3(-vPosition.x, -vPosition.y, 0f)
                    , Quaternion.identity, Vector3.one);
            

            Matrix4x4 mTranslationYRotation = MatrixOfTransformationWorldOnVerticalWidePlane(vPosition, vNormal);

            return (mCalc * mTranslationYRotation);
        }

        /// <summary>
        /// Y(Z축 회전Bottom고정혹은 회전) 벽면에 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vNormal">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnWidePlaneY(Vector3 vPosition, Vector3 vNormal)
        {
            Matrix4x4 mPoint = Matrix4x4.identity;
            // mPoint is a fixed 90 degree turn about X. In the product a point goes through the
            // horizon-plane matrix, then the (-x,0,-z) offset, and finally mPoint.
            mPoint.SetTRS(Vector3.zero, Quaternion.AngleAxis(90.0f, Vector3.right), Vector3.one);

            Matrix4x4 mCalc = Matrix4x4.identity;
            mCalc.SetTRS(new Vector3(-vPosition.x, 0f, -vPosition.z)
                    , Quaternion.identity, Vector3.one);

            Matrix4x4 mTranslationYRotation = MatrixOfTransformationWorldOnHorizonWidePlane(vPosition, vNormal);
            
            return (mPoint * mCalc * mTranslationYRotation);
        }

        /// <summary>
        /// Y(Z축 회전Bottom고정혹은 회전) 벽면에 월드 좌표 변환 회전 행렬 산정 | Extend
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vDirection">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnHorizonWidePlane(Vector3 vPosition, Vector3 vDirection)
        {
            // The direction is projected onto the YZ and XY planes, and each projection's angle
            // from up becomes a turn about X and about forward respectively.
            Vector3 vDirTopZNormalizedYZ = (new Vector3(0f, vDirection.y, vDirection.z)).normalized;
            Vector3 vDirTopXNormalizedXY = (new Vector3(vDirection.x, vDirection.y, 0f)).normalized;
            Vector3 vYAxis = Vector3.up;

            float fAngleTopZ = Mathf.Rad2Deg * Mathf.Acos(BoundaryCheckValue(Vector3.Dot(vDirTopZNormalizedYZ, vYAxis), -1f, 1f));
            float fAngleTopX = Mathf.Rad2Deg * Mathf.Acos(BoundaryCheckValue(Vector3.Dot(vDirTopXNormalizedXY, vYAxis), -1f, 1f));

            Matrix4x4 mRotationTopZ = Matrix4x4.identity;
            Matrix4x4 mRotationTopX = Matrix4x4.identity;
            
            // Each turn takes its sign from the projection's z or x. At z = 0 or x = 0 the
            // positive angle is used.
            if (vDirTopZNormalizedYZ.z >= 0f)
            {
                mRotationTopZ.SetTRS(Vector3.zero, Quaternion.AngleAxis(fAngleTopZ, Vector3.right), Vector3.one);
            }
            else
            {
                mRotationTopZ.SetTRS(Vector3.zero, Quaternion.AngleAxis(-fAngleTopZ, Vector3.right), Vector3.one);
            }

            if (vDirTopXNormalizedXY.x <= 0f)
            {
                mRotationTopX.SetTRS(Vector3.zero, Quaternion.AngleAxis(fAngleTopX, Vector3.forward), Vector3.one);
            }
            else
            {
                mRotationTopX.SetTRS(Vector3.zero, Quaternion.AngleAxis(-fAngleTopX, Vector3.forward), Vector3.one);
            }

            Matrix4x4 mWorld = Matrix4x4.identity;
            mWorld.SetTRS(vPosition, Quaternion.identity, Vector3.one);

            // A point is first translated by vPosition, then turned about forward, then about X.
            // For example, direction (0,1,0) gives both angles 0 and a pure translation.
            return (mRotationTopZ * mRotationTopX * mWorld);
        }

        /// <summary>
        /// 벽면에 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vDirection">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnVerticalWidePlane(Vector3 vPosition, Vector3 vDirection)
        {
            /* World Coordination Matrix Output */
            
            Vector3 vDirAngleZXNormalized = (new Vector3(vDirection.x, 0f, vDirection.z)).normalized;
         
            // The first angle is the elevation of vDirection out of the XZ plane (0..90 degrees),
            // applied about X with the sign of vDirection.y. The dot equals its cosine only when
            // vDirection has unit length.
            float fAngle = Mathf.Rad2Deg * Mathf.Acos(BoundaryCheckValue(Vector3.Dot(vDirAngleZXNormalized, vDirection), -1f, 1f));
            Matrix4x4 mRotationX = Matrix4x4.identity;
            
            if (vDirection.y >= 0f)
            {
                mRotationX.SetTRS(Vector3.zero, Quaternion.AngleAxis(fAngle, Vector3.right), Vector3.one);
            }
            else
            {
                mRotationX.SetTRS(Vector3.zero, Quaternion.AngleAxis(-fAngle, Vector3.right), Vector3.one);
            }
            

            Vector3 vZAxis = -Vector3.forward;
            // The second angle is the heading of the horizontal part measured from -forward,
            // applied about up with its sign taken from x. For example, direction (1,0,0) gives
            // elevation 0 and a -90 degree turn about up, while (0,0,-1) gives 0 for both.
            fAngle = Mathf.Rad2Deg * Mathf.Acos(BoundaryCheckValue(Vector3.Dot(vDirAngleZXNormalized, vZAxis), -1f, 1f));
            Matrix4x4 mRotationY = Matrix4x4.identity;

            if (vDirAngleZXNormalized.x >= 0f)
            {
                mRotationY.SetTRS(Vector3.zero, Quaternion.AngleAxis(-fAngle, Vector3.up), Vector3.one);
            }
            else
            {
                mRotationY.SetTRS(Vector3.zero, Quaternion.AngleAxis(fAngle, Vector3.up), Vector3.one);
            }

            Matrix4x4 mWorld = Matrix4x4.identity;
            mWorld.SetTRS(vPosition, Quaternion.identity, Vector3.one);

            // A point is first translated by vPosition, then turned about up, then tilted about X.
            return (mRotationX * mRotationY * mWorld);
        }

        /// <summary>
        /// Y(Z축 회전Bottom고정혹은 회전) 벽면에 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vNormal">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnPartialPlaneY(Vector3 vPosition, Vector3 vNormal)
        {
            Matrix4x4 mPoint = Matrix4x4.identity;
            mPoint.SetTRS(Vector3.zero, Quaternion.AngleAxis(90.0f, Vector3.right), Vector3.one);

            Vector3 vDirTopZNormalizedYZ = (new Vector3(0f, vNormal.y, vNormal.z)).normalized;
            Vector3 vDirTopXNormalizedXY = (new Vector3(vNormal.x, vNormal.y, 0f)).normalized;

            Vector3 vYAxis = Vector3.up;

            // The angles match MatrixOfTransformationWorldOnHorizonWidePlane, but the product
            // below is composed in the opposite order.
            float fAngleTopZ = Mathf.Rad2Deg * Mathf.Acos(BoundaryCheckValue(Vector3.Dot(vDirTopZNormalizedYZ, vYAxis), -1f, 1f));
            float fAngleTopX = Mathf.Rad2Deg * Mathf.Acos(BoundaryCheckValue(Vector3.Dot(vDirTopXNormalizedXY, vYAxis), -1f, 1f));

            Matrix4x4 mRotationTopZ = Matrix4x4.identity;
            Matrix4x4 mRotationTopX = Matrix4x4.identity;

            if (vDirTopZNormalizedYZ.z >= 0f)
            {
                mRotationTopZ.SetTRS(Vector3.zero, Quaternion.AngleAxis(fAngleTopZ, Vector3.right), Vector3.one);
            }
            else
            {
                mRotationTopZ.SetTRS(Vector3.zero, Quaternion.AngleAxis(-fAngleTopZ, Vector3.right), Vector3.one);
            }

            if (vDirTopXNormalizedXY.x <= 0f)
            {
                mRotationTopX.SetTRS(Vector3.zero, Quaternion.AngleAxis(fAngleTopX, Vector3.forward), Vector3.one);
            }
            else
            {
                mRotationTopX.SetTRS(Vector3.zero, Quaternion.AngleAxis(-fAngleTopX, Vector3.forward), Vector3.one);
            }

            Matrix4x4 mWorld = Matrix4x4.identity;
            mWorld.SetTRS(vPosition, Quaternion.identity, Vector3.one);

            // A point is first turned 90 degrees about X by mPoint, then tilted about X, then
            // turned about forward, and translated to vPosition last.
            return (mWorld * mRotationTopX * mRotationTopZ * mPoint);
        }

        /// <summary>
        /// Vertical XZ(Y축 회전)벽면에 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPosition">무게중심</param>
        /// <param name="vNormal">정규화된 벡터</param>
        /// <returns></returns>
        public static Matrix4x4 MatrixOfTransformationWorldOnPartialPlaneXZ(Vector3 vPosition, Vector3 vNormal)
        {
            Vector3 vZAxis = -Vector3.forward;
            Vector3 vDirAngleZXNormalized = (new Vector3(vNormal.x, 0f, vNormal.z)).normalized;

            // The angles and signs match MatrixOfTransformationWorldOnVerticalWidePlane.
            float fDot = Vector3.Dot(vDirAngleZXNormalized, vNormal);
            fDot = BoundaryCheckValue(fDot, -1f, 1f);

            float fDotZ = Vector3.Dot(vDirAngleZXNormalized, vZAxis);
            fDotZ = BoundaryCheckValue(fDotZ, -1f, 1f);

            float fAngle = Mathf.Rad2Deg * Mathf.Acos(fDot);
            float fAngleZ = Mathf.Rad2Deg * Mathf.Acos(fDotZ);
            Quaternion qRotationX = Quaternion.identity;
            Quaternion qRotationY = Quaternion.identity;

            Matrix4x4 mCalcRotationX = Matrix4x4.identity;
            Matrix4x4 mCalcRotationY = Matrix4x4.identity;
            Matrix4x4 mPosition = Matrix4x4.identity;

            if (vNormal.y >= 0f)
            {
                qRotationX = Quaternion.AngleAxis(fAngle, Vector3.right);
            }
            else
            {
                qRotationX = Quaternion.AngleAxis(-fAngle, Vector3.right);
            }

            if (vDirAngleZXNormalized.x >= 0f)
            {
                qRotationY = Quaternion.AngleAxis(-fAngleZ, Vector3.up);
            }
            else
            {
                qRotationY = Quaternion.AngleAxis(fAngleZ, Vector3.up);
            }

            mCalcRotationX.SetTRS(Vector3.zero, qRotationX, Vector3.one);
            mCalcRotationY.SetTRS(Vector3.zero, qRotationY, Vector3.one);
            mPosition.SetTRS(vPosition, Quaternion.identity, Vector3.one);

            // Unlike the vertical-plane builder, a point is tilted about X first, then turned
            // about up, and translated to vPosition last.
            return (mPosition * mCalcRotationY * mCalcRotationX);
        }

        /// <summary>
        /// 월드 좌표 변환 회전 행렬 산정
        /// </summary>
        /// <param name="vPos">위치 벡터</param>
        /// <param name="vDir">방향 벡터</param>
        /// <param name="axisDir">축 방향</param>
        /// <param name="bPartial">Partial 타입 체크</param>
        /// <returns></returns>
        public static Matrix4x4 GetMatrixOfTransformationWorld(Vector3 vPos, Vector3 vDir, AxisDirection axisDir, bool bPartial)
        {
            // Any axis value not handled below returns identity.
            Matrix4x4 mWorld = Matrix4x4.identity;

            // The partial builders share one matrix for X and Z, while the wide builders have a
            // separate one for each axis.
            if (bPartial)
            {
                switch (axisDir)
                {
                    case AxisDirection.DIR_X_AXIS:
                    case AxisDirection.DIR_Z_AXIS:
                        mWorld = MatrixOfTransformationWorldOnPartialPlaneXZ(vPos, vDir);
                        break;
                    case AxisDirection.DIR_Y_AXIS:
                        mWorld = MatrixOfTransformationWorldOnPartialPlaneY(vPos, vDir);
                        break;
                }
            }
            else
            {
                switch (axisDir)
                {
                    case AxisDirection.DIR_X_AXIS:
                        mWorld = MatrixOfTransformationWorldOnWidePlaneX(vPos, vDir);
                        break;
                    case AxisDirection.DIR_Y_AXIS:
                        mWorld = MatrixOfTransformationWorldOnWidePlaneY(vPos, vDir);
                        break;
                    case AxisDirection.DIR_Z_AXIS:
                        mWorld = MatrixOfTransformationWorldOnWidePlaneZ(vPos, vDir);
                        break;
                }
            }

            return mWorld;
        }
    }
}
