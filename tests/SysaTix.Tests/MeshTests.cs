/*
 * Builds meshes with MeshEX from STL facets made in the test and reads back the result: vertices
 * after the offset is removed and Z is optionally negated, winding and colour order, index format,
 * bounds and normals. It also covers the refusal of missing input and a model with a mesh
 * collider. Build resets the engine and requires exactly one child under a new parent each time.
 */
using System.Collections.Generic;
using SysaTix.Core.Defines;
using SysaTix.Core.Model;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>MeshEX: the mesh every loaded STL model is built from.</summary>
    public class MeshTests
    {
        /// <summary>
        /// Makes count copies of one triangle stacked one unit apart in z, from z = 1 upward, with
        /// a red, green and blue corner and an offset of (1,0,0).
        /// </summary>
        private static STLData Facets(int count)
        {
            var body = new STLData { faceCount = (uint)count, offset = new Vector3(1f, 0f, 0f) };
            for (int i = 0; i < count; i++)
            {
                body.faces.Add(new STLFaceData
                {
                    vertex1 = new Vector3(1f, 0f, 1f + i),
                    vertex2 = new Vector3(3f, 0f, 1f + i),
                    vertex3 = new Vector3(1f, 2f, 1f + i),
                    color1 = new Color32(255, 0, 0, 255),
                    color2 = new Color32(0, 255, 0, 255),
                    color3 = new Color32(0, 0, 255, 255),
                });
            }
            return body;
        }

        private static Mesh Build(STLData body, bool isNegativeZ)
        {
            Engine.Reset();
            var parent = new GameObject("model").transform;
            // A successful build returns true and adds one child whose MeshFilter holds the mesh.
            Assert.True(MeshEX.Create3DModel(body, parent, new Material(Shader.Find("Standard")), isNegativeZ));
            Assert.Equal(1, parent.childCount);
            return parent.GetChild(0).GetComponent<MeshFilter>().mesh;
        }

        [Fact]
        public void FacetsWithNegatedZKeepTheirFrontFaceAndColours()
        {
            Mesh mesh = Build(Facets(2), true);

            // The first facet (1,0,1),(3,0,1),(1,2,1) minus the offset is (0,0,1),(2,0,1),(0,2,1).
            // Negating z gives -1, and the second and third corners swap so the face still points
            // forward.
            Assert.Equal(new[] { new Vector3(0f, 0f, -1f), new Vector3(0f, 2f, -1f), new Vector3(2f, 0f, -1f) }, new[] { mesh.vertices[0], mesh.vertices[1], mesh.vertices[2] });
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
            // The colours swap with their corners, which puts blue at index 1 and green at index
            // 2.
            Assert.Equal(new Color32(0, 0, 255, 255), mesh.colors32[1]);
            Assert.Equal(new Color32(0, 255, 0, 255), mesh.colors32[2]);
            Assert.Equal(IndexFormat.UInt16, mesh.indexFormat);
            // With two facets, z runs from -1 to -2 after negation, and the normal points along
            // -z.
            Assert.Equal(new Vector3(0f, 0f, -2f), mesh.bounds.min);
            Assert.Equal(new Vector3(2f, 2f, -1f), mesh.bounds.max);
            Assert.Equal(new Vector3(0f, 0f, -1f), mesh.normals[0]);
        }

        [Fact]
        public void FacetsKeptAsTheyAreOnlyLoseTheOffset()
        {
            Mesh mesh = Build(Facets(1), false);

            // Without negation only the offset is subtracted; the corner order and colours stay as
            // given.
            Assert.Equal(new[] { new Vector3(0f, 0f, 1f), new Vector3(2f, 0f, 1f), new Vector3(0f, 2f, 1f) }, mesh.vertices);
            Assert.Equal(new Color32(0, 255, 0, 255), mesh.colors32[1]);
        }

        [Fact]
        public void LargeModelsSwitchTo32BitIndices()
        {
            // 21500 facets make 64500 vertices, and at that size the mesh already uses 32-bit
            // indices, while two facets stay 16-bit.
            Assert.Equal(IndexFormat.UInt32, Build(Facets(21500), true).indexFormat);
        }

        [Fact]
        public void NothingIsBuiltWithoutDataOrMaterial()
        {
            Engine.Reset();
            var parent = new GameObject("model").transform;

            // Missing STL data, a missing material or an empty triangle list each make the call
            // fail, and no child is added.
            Assert.False(MeshEX.Create3DModel(null, parent, null, true));
            Assert.Null(MeshEX.CreateModelMesh(new Mesh(), parent, null, ColliderType.BOX));
            Assert.False(MeshEX.CreateTriangleModel(new List<BaseTriangle>(), parent, null));
            Assert.Equal(0, parent.childCount);
        }

        [Fact]
        public void TriangleModelBecomesAPickableMeshWhenAColliderIsAsked()
        {
            Engine.Reset();
            var parent = new GameObject("model").transform;
            var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 }, uv = new Vector2[3] };

            // Asking for a MESH collider adds a MeshCollider set as a trigger; normals are
            // computed, one per vertex.
            Renderer renderer = MeshEX.CreateModelMesh(mesh, parent, new Material(Shader.Find("Standard")), ColliderType.MESH);

            Assert.True(renderer.GetComponent<MeshCollider>().isTrigger);
            Assert.Equal(3, renderer.GetComponent<MeshFilter>().mesh.normals.Length);
        }
    }
}
