/*
 * Samples a byte-valued CT volume stored sparsely in a hash map keyed by linear voxel index. It
 * either returns a voxel's own value or blends it trilinearly with its neighbours toward a query
 * position. CalculateTrilinearInterpolationPixelValue is the public entry point. It converts the
 * voxel index to a centered position with GetPixelCenterPos and asks FindAdjoinPixelValue for the
 * eight corner values on the side facing the query point. It then blends along x, z and y in that
 * order. Voxels absent from the map read as 0.
 */
using Unity.Burst;
using Unity.Collections;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace SysaTix.Core.Math {
    [BurstCompile]
    public static class InterpolationEX {
        [BurstCompile]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void GetPixelCenterPos(ref Vector3 _kPixelIndex, ref Vector3 vCTSize, ref Vector3 vCTScale, out Vector3 vCenterPos) {
            // The grid is centered on the origin: the middle index is floor(size/2), and the 0.5
            // moves from a voxel's edge to its middle. X grows with index while y and z shrink, so
            // for size 4 and scale 1, index x 0 gives -1.5 and index x 3 gives 1.5, but index y 0
            // gives +1.5.
            float fCenterX = Mathf.Floor(vCTSize.x / 2f);
            float fCenterZ = Mathf.Floor(vCTSize.z / 2f);
            float fCenterY = Mathf.Floor(vCTSize.y / 2f);
            vCenterPos = new Vector3() {
                x = (_kPixelIndex.x - fCenterX + 0.5f) * vCTScale.x,
                y = (fCenterY - _kPixelIndex.y - 0.5f) * vCTScale.y,
                z = (fCenterZ - _kPixelIndex.z - 0.5f) * vCTScale.z,
            };
        }

        /// <summary>
        /// 주변 픽셀 값 찾기
        /// </summary>
        /// <param name="_kBaseIndex"> 기준픽셀 </param>
        /// <param name="_vCriteriaPos"> 기준픽셀의 위치 </param>
        /// <param name="_vComparePos"> 보간값을 찾아낼 픽셀의 위치 </param>
        /// <param name="vCTSize"> CT의 해상도 정보 </param>
        /// <param name="_kOppositeIndex"> 비교 픽셀 방향의 마지막 픽셀 </param>
        /// <param name="_pResultColor"> 찾아낸 픽셀값 </param>
        [BurstCompile]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void FindAdjoinPixelValue(ref Vector3 _kBaseIndex, ref Vector3 _vCriteriaPos, ref Vector3 _vComparePos, ref Vector3 vCTSize, out Vector3 _kOppositeIndex, ref NativeParallelHashMap<uint, byte> CTPixels, ref NativeArray<short> _pResultColor) {
            //1.해상도
            uint cols = (uint)vCTSize.x;
            uint slices = (uint)vCTSize.z;
            // Corners are laid out by bit: bit 2 of the slot marks the x neighbour, bit 4 the y
            // neighbour and bit 1 the z neighbour. Slot 0 is always the base voxel and slot 7 the
            // diagonally opposite one; the blending in the caller depends on this layout.
            NativeArray<Vector3> _kIndex = new NativeArray<Vector3>(8, Allocator.Temp);
            //2.복셀값을 가져오기 위한 인덱스

            for (int i = 0, cnt = 8; i < cnt; ++i) {
                _kIndex[i] = _kBaseIndex;
            }

            // Step toward the query point on x; since x position rises with index, a smaller
            // position means index - 1. When the positions are equal no step is taken and these
            // corners stay on the base voxel.
            if (_vComparePos.x < _vCriteriaPos.x) {
                _kIndex[2] = new Vector3(_kBaseIndex.x - 1, _kIndex[2].y, _kIndex[2].z);
                _kIndex[3] = new Vector3(_kBaseIndex.x - 1, _kIndex[3].y, _kIndex[3].z);
                _kIndex[6] = new Vector3(_kBaseIndex.x - 1, _kIndex[6].y, _kIndex[6].z);
                _kIndex[7] = new Vector3(_kBaseIndex.x - 1, _kIndex[7].y, _kIndex[7].z);
            } else if (_vComparePos.x > _vCriteriaPos.x) {
                _kIndex[2] = new Vector3(_kBaseIndex.x + 1, _kIndex[2].y, _kIndex[2].z);
                _kIndex[3] = new Vector3(_kBaseIndex.x + 1, _kIndex[3].y, _kIndex[3].z);
                _kIndex[6] = new Vector3(_kBaseIndex.x + 1, _kIndex[6].y, _kIndex[6].z);
                _kIndex[7] = new Vector3(_kBaseIndex.x + 1, _kIndex[7].y, _kIndex[7].z);
            }


            // Y position falls as the index rises, so a smaller position steps to index + 1, the
            // reverse of the x rule.
            if (_vComparePos.y < _vCriteriaPos.y) {
                _kIndex[4] = new Vector3(_kIndex[4].x, _kBaseIndex.y + 1, _kIndex[4].z);
                _kIndex[5] = new Vector3(_kIndex[5].x, _kBaseIndex.y + 1, _kIndex[5].z);
                _kIndex[6] = new Vector3(_kIndex[6].x, _kBaseIndex.y + 1, _kIndex[6].z);
                _kIndex[7] = new Vector3(_kIndex[7].x, _kBaseIndex.y + 1, _kIndex[7].z);
            } else if (_vComparePos.y > _vCriteriaPos.y) {
                _kIndex[4] = new Vector3(_kIndex[4].x, _kBaseIndex.y - 1, _kIndex[4].z);
                _kIndex[5] = new Vector3(_kIndex[5].x, _kBaseIndex.y - 1, _kIndex[5].z);
                _kIndex[6] = new Vector3(_kIndex[6].x, _kBaseIndex.y - 1, _kIndex[6].z);
                _kIndex[7] = new Vector3(_kIndex[7].x, _kBaseIndex.y - 1, _kIndex[7].z);
            }

            // Same inverted rule for z, applied to the odd slots.
            if (_vComparePos.z < _vCriteriaPos.z) {
                _kIndex[1] = new Vector3(_kIndex[1].x, _kIndex[1].y, _kBaseIndex.z + 1);
                _kIndex[3] = new Vector3(_kIndex[3].x, _kIndex[3].y, _kBaseIndex.z + 1);
                _kIndex[5] = new Vector3(_kIndex[5].x, _kIndex[5].y, _kBaseIndex.z + 1);
                _kIndex[7] = new Vector3(_kIndex[7].x, _kIndex[7].y, _kBaseIndex.z + 1);
            } else if (_vComparePos.z > _vCriteriaPos.z) {
                _kIndex[1] = new Vector3(_kIndex[1].x, _kIndex[1].y, _kBaseIndex.z - 1);
                _kIndex[3] = new Vector3(_kIndex[3].x, _kIndex[3].y, _kBaseIndex.z - 1);
                _kIndex[5] = new Vector3(_kIndex[5].x, _kIndex[5].y, _kBaseIndex.z - 1);
                _kIndex[7] = new Vector3(_kIndex[7].x, _kIndex[7].y, _kBaseIndex.z - 1);
            }




            uint sliceMul = cols * slices;
            //3.픽셀값 찾기
            for (int i = 0, cnt = 8; i < cnt; ++i) {
                // Linear key with y slowest, then z, then x: for cols 512 and slices 300, voxel (x
                // 5, y 2, z 10) gives 512*300*2 + 512*10 + 5 = 312325.
                uint p = sliceMul * (uint)_kIndex[i].y + +cols * (uint)_kIndex[i].z + (uint)_kIndex[i].x;
                // Keys missing from the sparse map read as 0, so unstored neighbours contribute
                // zero intensity.
                if (CTPixels.TryGetValue(p, out byte val)) {
                    _pResultColor[i] = val;
                } else {
                    _pResultColor[i] = 0;
                }
            }

            // Slot 7 carries every step taken, so the caller uses it to get the far corner's
            // center and the per-axis spacing.
            _kOppositeIndex = _kIndex[7];
        }

        /// <summary>
        /// 선형보간 픽셀값 계산[트릴리니어]
        /// </summary>
        /// <param name="_kPixelIndex"> 기준픽셀 </param>
        /// <param name="_vInterpolationPos"> 보간 픽셀의 위치 </param>
        /// <param name="vCTSize"> 전체 픽셀 </param>
        /// <param name="CTPixels"> 데이터 </param>
        [BurstCompile]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte CalculateTrilinearInterpolationPixelValue(ref Vector3 _kPixelIndex, ref Vector3 _vInterpolationPos, ref Vector3 vCTSize, ref Vector3 vCTScale, ref NativeParallelHashMap<uint, byte> CTPixels, bool isInterpolation) {
            byte color = 0;

            Vector3 vCenterPos;
            GetPixelCenterPos(ref _kPixelIndex, ref vCTSize, ref vCTScale, out vCenterPos);
            //정점 픽셀
            NativeArray<short> _pResultColor = new NativeArray<short>(8, Allocator.Temp);
            for (int i = 0, cnt = _pResultColor.Length; i < cnt; ++i) {
                _pResultColor[i] = 0;
                _pResultColor[i] = 0;
            }
            Vector3 vOppositePixelIndex;
            //어느 방향한테 물어봐야할까,,, [한 axis..]
            FindAdjoinPixelValue(ref _kPixelIndex, ref vCenterPos, ref _vInterpolationPos, ref vCTSize, out vOppositePixelIndex, ref CTPixels, ref _pResultColor);

            // With interpolation off, slot 0, the base voxel's value, is returned unblended.
            if (isInterpolation) {
                Vector3 vOppositeCenterPos;
                GetPixelCenterPos(ref vOppositePixelIndex, ref vCTSize, ref vCTScale, out vOppositeCenterPos);

                // vDif is zero on any axis where no step was taken, and the checks below skip such
                // an axis.
                Vector3 vDif = vOppositeCenterPos - vCenterPos;
                float fVLD1 = _pResultColor[0];
                float fVLD2 = _pResultColor[1];
                float fVLD3 = _pResultColor[4];
                float fVLD4 = _pResultColor[5];

                //X축 측정
                if (Mathf.Abs(vDif.x) > 0 && 0 <= vOppositePixelIndex.x && vOppositePixelIndex.x < vCTSize.x) {
                    var rateX = Mathf.Abs((_vInterpolationPos.x - vCenterPos.x) / vDif.x);
                    fVLD1 += (_pResultColor[2] - _pResultColor[0]) * rateX;
                    fVLD2 += (_pResultColor[3] - _pResultColor[1]) * rateX;
                    fVLD3 += (_pResultColor[6] - _pResultColor[4]) * rateX;
                    fVLD4 += (_pResultColor[7] - _pResultColor[5]) * rateX;
                }

                //Z축 측정
                if (Mathf.Abs(vDif.z) > 0 && 0 <= vOppositePixelIndex.z && vOppositePixelIndex.z < vCTSize.z) {
                    var rateZ = Mathf.Abs((_vInterpolationPos.z - vCenterPos.z) / vDif.z);
                    // Collapse along z: fVLD1/fVLD2 are the pair without the y step, fVLD3/fVLD4
                    // the pair with it; the y blend then leaves the result in fVLD1.
                    fVLD1 += (fVLD2 - fVLD1) * rateZ;
                    fVLD3 += (fVLD4 - fVLD3) * rateZ;
                }

                //Y축 측정
                if (Mathf.Abs(vDif.y) > 0 && 0 <= vOppositePixelIndex.y && vOppositePixelIndex.y < vCTSize.y) {
                    var rateY = Mathf.Abs((_vInterpolationPos.y - vCenterPos.y) / vDif.y);
                    fVLD1 += (fVLD3 - fVLD1) * rateY;
                }

                // The int cast truncates toward zero; the value is bounded to 0..255 before
                // narrowing to byte.
                color = (byte)MathEX.BoundaryCheckValue((int)fVLD1, 0, 255);
            } else {
                color = (byte)MathEX.BoundaryCheckValue(_pResultColor[0], 0, 255);
            }
            return color;
        }
    }
}
