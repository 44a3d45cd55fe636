/*
 * Burst-compiled parallel job that writes one output byte per sample: it reads the sample's voxel
 * index and position, then gets a value from the CT voxel map by trilinear interpolation.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Rendering;
using SysaTix.Core.Defines;
using SysaTix.Core.Math;

namespace SysaTix.Content.Project
{
	[BurstCompile]
	public struct CTPixelJobSystem : IJobParallelFor
	{
		public NativeArray<byte> outPixel;
		[ReadOnly] public Vector3 vCTSize;
		[ReadOnly] public Vector3 vCTScale;
		[ReadOnly] public bool isInterpolation;
		[ReadOnly] public NativeParallelHashMap<uint, byte> CTPixels;
		[ReadOnly] public NativeList<Vector3> listPixelIndex;
		[ReadOnly] public NativeList<Vector3> listInterpolationPos;

		/// <summary>
		/// Index is the same for the pixel-index list, the position list and outPixel.
		/// </summary>
		public void Execute(int index)
		{
			Vector3 itpIndex = listPixelIndex[index];
			Vector3 itpPos = listInterpolationPos[index];

			outPixel[index] = InterpolationEX.CalculateTrilinearInterpolationPixelValue
				(ref itpIndex, ref itpPos, ref vCTSize, ref vCTScale, ref CTPixels, isInterpolation);
		}
	}
}
