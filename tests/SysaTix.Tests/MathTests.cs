/*
 * Checks the geometry that CT sections and implant editing rely on: section-plane matrices, tilt
 * angles read from a matrix, rotation limits, quaternion normalizing, clamping to bounds, and
 * trilinear sampling of a small voxel map. Vector results are compared with Near within 1e-4, and
 * angles to two decimal places.
 */
using SysaTix.Core.Defines;
using SysaTix.Core.Math;
using Unity.Collections;
using UnityEngine;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>The rules the CT sections and implant editing rest on: MathEX and InterpolationEX.</summary>
    public class MathTests
    {
        /// <summary>
        /// Passes when the two points lie less than 1e-4 apart, and prints both vectors component
        /// by component when they do not.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"expected {expected.x},{expected.y},{expected.z} got {actual.x},{actual.y},{actual.z}");
        }

        /// <summary>
        /// The directions mix axis-aligned and tilted normals; they are normalized before use, so
        /// (0.3,0.9,0) is scaled while (0.6,0.8,0) already has length 1.
        /// </summary>
        [Theory]
        [InlineData(AxisDirection.DIR_Y_AXIS, 0f, 1f, 0f)]
        [InlineData(AxisDirection.DIR_Y_AXIS, 0.3f, 0.9f, 0f)]
        [InlineData(AxisDirection.DIR_Y_AXIS, 0f, 0.9f, -0.3f)]
        [InlineData(AxisDirection.DIR_X_AXIS, 1f, 0f, 0f)]
        [InlineData(AxisDirection.DIR_X_AXIS, 0.6f, 0.8f, 0f)]
        [InlineData(AxisDirection.DIR_Z_AXIS, -0.5f, -0.2f, -0.8f)]
        public void SectionPlaneMatrixPutsThePlaneThroughTheCentreAcrossTheDirection(AxisDirection axis, float x, float y, float z)
        {
            var centre = new Vector3(10f, -5f, 3f);
            Vector3 normal = new Vector3(x, y, z).normalized;

            Matrix4x4 m = MathEX.GetMatrixOfTransformationWorld(centre, normal, axis, true);

            // The local origin maps to the centre, local forward maps to the reverse of the
            // normal, and local right and up stay in the plane (their dot product with the normal
            // is zero).
            Near(centre, m.MultiplyPoint3x4(Vector3.zero));
            Near(-normal, m.MultiplyPoint3x4(Vector3.forward) - centre);
            Assert.Equal(0f, Vector3.Dot(m.MultiplyPoint3x4(Vector3.right) - centre, normal), 4);
            Assert.Equal(0f, Vector3.Dot(m.MultiplyPoint3x4(Vector3.up) - centre, normal), 4);
        }

        [Fact]
        public void TopSectionOfAnUprightImplantIsTheHorizontalPlane()
        {
            // With the normal pointing up, local (1,2,0) maps to world (1,0,2): local y becomes
            // world z, so the section is the horizontal plane through the origin.
            Matrix4x4 m = MathEX.GetMatrixOfTransformationWorld(Vector3.zero, Vector3.up, AxisDirection.DIR_Y_AXIS, true);

            Near(new Vector3(1f, 0f, 2f), m.MultiplyPoint3x4(new Vector3(1f, 2f, 0f)));
        }

        [Fact]
        public void GradientAnglesMeasureTheTiltAboutEachAxis()
        {
            // Angles come back in radians. A 30° turn about X reads 30 on X and 0 on Z, while a
            // +30° turn about Z reads -30.
            Matrix4x4 aboutX = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(30f, Vector3.right), Vector3.one);
            Matrix4x4 aboutY = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(-20f, Vector3.up), Vector3.one);
            Matrix4x4 aboutZ = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(30f, Vector3.forward), Vector3.one);

            Assert.Equal(30f, Mathf.Rad2Deg * aboutX.GetGradientPlaneAxis(AxisDirection.DIR_X_AXIS), 2);
            Assert.Equal(0f, Mathf.Rad2Deg * aboutX.GetGradientPlaneAxis(AxisDirection.DIR_Z_AXIS), 2);
            Assert.Equal(-20f, Mathf.Rad2Deg * aboutY.GetGradientPlaneAxis(AxisDirection.DIR_Y_AXIS), 2);
            Assert.Equal(-30f, Mathf.Rad2Deg * aboutZ.GetGradientPlaneAxis(AxisDirection.DIR_Z_AXIS), 2);
        }

        [Fact]
        public void RotationLimitHoldsTiltsOfSideAndFrontTogetherAndTwistApart()
        {
            // With a 20° limit, identity and 10° about X stay within. -30° about X and 30° about Z
            // go past it. A 30° twist about up counts only for the Y check.
            Assert.False(Quaternion.identity.IsRotateLimit(AxisDirection.DIR_X_AXIS, 20f));
            Assert.False(Quaternion.AngleAxis(10f, Vector3.right).IsRotateLimit(AxisDirection.DIR_X_AXIS, 20f));
            Assert.True(Quaternion.AngleAxis(-30f, Vector3.right).IsRotateLimit(AxisDirection.DIR_X_AXIS, 20f));
            Assert.True(Quaternion.AngleAxis(30f, Vector3.forward).IsRotateLimit(AxisDirection.DIR_Z_AXIS, 20f));
            Assert.False(Quaternion.AngleAxis(30f, Vector3.up).IsRotateLimit(AxisDirection.DIR_X_AXIS, 20f));
            Assert.True(Quaternion.AngleAxis(30f, Vector3.up).IsRotateLimit(AxisDirection.DIR_Y_AXIS, 20f));
        }

        [Fact]
        public void NormalizeQuaternionChangesTheCallersValue()
        {
            // (0,2,0,2) has length √8 and normalizes to (0,√½,0,√½), a 90° turn about Y that takes
            // forward to right. The asserts read q itself, so the call changes the caller's
            // variable.
            var q = new Quaternion(0f, 2f, 0f, 2f);

            q.NormalizeQuaternion();

            Assert.Equal(1f, q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w, 5);
            Near(Vector3.right, q * Vector3.forward);
        }

        [Fact]
        public void BoundaryCheckAcceptsBoundsInEitherOrder()
        {
            // The bounds may come in either order: -4 becomes 0, 300 with bounds (255,0) becomes
            // 255, and 7 stays 7.
            Assert.Equal(0, MathEX.BoundaryCheckValue(-4, 0, 255));
            Assert.Equal(255, MathEX.BoundaryCheckValue(300, 255, 0));
            Assert.Equal(7, MathEX.BoundaryCheckValue(7, 255, 0));
        }

        #region InterpolationEX
        // A 2x2x2 volume, voxel key = y*W*D + z*W + x, values 0,10,..,70 by key.
        private static byte Sample(Vector3 pixel, Vector3 position, bool interpolate)
        {
            // Builds the 2x2x2 map with keys 0 to 7 holding key*10. It is disposed right after the
            // single sample, because a Persistent map is never freed by itself.
            var size = new Vector3(2f, 2f, 2f);
            Vector3 scale = Vector3.one;
            var pixels = new NativeParallelHashMap<uint, byte>(8, Allocator.Persistent);
            for (uint key = 0; key < 8; key++)
                pixels.TryAdd(key, (byte)(key * 10));
            byte value = InterpolationEX.CalculateTrilinearInterpolationPixelValue(ref pixel, ref position, ref size, ref scale, ref pixels, interpolate);
            pixels.Dispose();
            return value;
        }

        [Fact]
        public void TrilinearInterpolationAtTheMiddleOfEightVoxelsIsTheirMean()
        {
            // Pixel and position zero lie where all eight voxels meet, so the result is the mean
            // of 0..70, which is 35.
            Assert.Equal(35, Sample(Vector3.zero, Vector3.zero, true));
        }

        [Fact]
        public void InterpolationRunsAlongOneAxisBetweenTwoVoxelCentres()
        {
            // voxel (0,0,0) is centred at (-0.5, 0.5, 0.5); half way to voxel (1,0,0) (value 10).
            Assert.Equal(5, Sample(Vector3.zero, new Vector3(0f, 0.5f, 0.5f), true));
        }

        [Fact]
        public void WithoutInterpolationOrPastTheEdgeTheVoxelKeepsItsOwnValue()
        {
            // Without interpolation voxel (0,0,0) gives its own 0. Position (1,0.5,0.5) lies half
            // a voxel beyond voxel (1,0,0)'s centre (0.5,0.5,0.5), outside the volume, so that
            // voxel's 10 is kept.
            Assert.Equal(0, Sample(Vector3.zero, Vector3.zero, false));
            Assert.Equal(10, Sample(new Vector3(1f, 0f, 0f), new Vector3(1f, 0.5f, 0.5f), true));
        }
        #endregion
    }
}
