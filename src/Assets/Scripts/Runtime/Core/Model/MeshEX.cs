/*
 * Builds Unity meshes from STL face data, plain triangle lists or prepared vertex lists, and
 * attaches each mesh as a new child object under a given parent. Create3DModel and
 * CreateTriangleModel flatten their input into unshared vertices, one per triangle corner, with
 * sequential indices. They pass the finished Mesh to CreateModelMesh, which adds the MeshFilter, a
 * shadowless MeshRenderer and an optional trigger collider. CreateImageMesh does this setup itself
 * and stacks each new child along -z.
 */
using SysaTix.Core.Defines;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace SysaTix.Core.Model {
    public static class MeshEX {
        /// <summary>
        /// Each face yields three separate vertices shifted by body.offset, so nothing is shared
        /// and the index list is simply 0, 1, 2, 3 and so on.
        /// </summary>
        public static bool Create3DModel(STLData body, Transform trParent, Material mat, bool isNegativeZ) {
            if (null == body || null == trParent) {
                return false;
            }
            int count = 0;
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color32> colors = new List<Color32>();
            Vector3 vOffset = body.offset;

            // UInt16 indices stop at 65535, so meshes whose corner count reaches 64500 switch to
            // 32-bit indices; 21500 faces give 64500 corners and use UInt32.
            bool isIndexFormatUINT32 = (64500 <= body.faceCount * 3);
            try {
                for (int i = 0; i < body.faceCount; i++) {
                    // Negating z mirrors the model, which reverses triangle winding; emitting
                    // corners in 1, 3, 2 order restores the original front side, and UVs and
                    // colours follow the same swap.
                    if (isNegativeZ) {
                        var v1 = ( new Vector3(body.faces[i].vertex1.x, body.faces[i].vertex1.y, -body.faces[i].vertex1.z) - vOffset);
                        var v3 = (new Vector3(body.faces[i].vertex3.x, body.faces[i].vertex3.y, -body.faces[i].vertex3.z) - vOffset);
                        var v2 = (new Vector3(body.faces[i].vertex2.x, body.faces[i].vertex2.y, -body.faces[i].vertex2.z) - vOffset);

                        vertices.Add(v1);
                        vertices.Add(v3);
                        vertices.Add(v2);

                        uvs.Add(body.faces[i].uv1);
                        uvs.Add(body.faces[i].uv3);
                        uvs.Add(body.faces[i].uv2);
                    } else {
                        var v1 = (body.faces[i].vertex1 - vOffset);
                        var v2 = (body.faces[i].vertex2 - vOffset);
                        var v3 = (body.faces[i].vertex3 - vOffset);

                        vertices.Add(v1);
                        vertices.Add(v2);
                        vertices.Add(v3);

                        uvs.Add(body.faces[i].uv1);
                        uvs.Add(body.faces[i].uv2);
                        uvs.Add(body.faces[i].uv3);
                    }

                    colors.Add(body.faces[i].color1);
                    colors.Add(isNegativeZ ? body.faces[i].color3 : body.faces[i].color2);
                    colors.Add(isNegativeZ ? body.faces[i].color2 : body.faces[i].color3);

                    triangles.Add(count);
                    triangles.Add((count + 1));
                    triangles.Add((count + 2));
                    count += 3;
                }
                // A body with zero faces skips mesh creation but still returns true.
                if (0 < vertices.Count) {
                    Mesh mesh = new Mesh {
                        indexFormat = isIndexFormatUINT32 ? IndexFormat.UInt32 : IndexFormat.UInt16,
                        vertices = vertices.ToArray(),
                        triangles = triangles.ToArray(),
                        uv = uvs.ToArray(),
                        colors32 = colors.ToArray()
                    };
                    CreateModelMesh(mesh, trParent, mat, ColliderType.NONE);
                }
            } catch (System.Exception e) {
                // Any exception while reading faces or building the mesh is logged with the
                // current tick count and reported as false.
                Debug.Log("stl load fail : " + System.Environment.TickCount + " / " + e.Message);
                vertices.Clear();
                triangles.Clear();
                uvs.Clear();
                colors.Clear();
                count = 0;
                return false;
            }
            vertices.Clear();
            triangles.Clear();
            uvs.Clear();
            colors.Clear();
            count = 0;
            return true;
        }

        /// <summary>
        /// Unlike Create3DModel, this also rejects an empty list and a null material, and it
        /// applies no offset or mirroring.
        /// </summary>
        public static bool CreateTriangleModel(List<BaseTriangle> kTriangleList, Transform parentTransform, Material material) {
            if (null == kTriangleList || 0 >= kTriangleList.Count || null == parentTransform || null == material) {
                return false;
            }
            List<Vector3> kVerticesList = new List<Vector3>();
            List<int> kTrianglesList = new List<int>();
            List<Vector2> kUVList = new List<Vector2>();
            int iCount = 0;
            Vector3 pos1 = Vector3.zero;
            Vector3 pos2 = Vector3.zero;
            Vector3 pos3 = Vector3.zero;

            bool isIndexFormatUINT32 = (64500 <= kTriangleList.Count * 3);
            try {
                foreach (var obj in kTriangleList) {
                    pos1 = obj.pos_0;
                    pos2 = obj.pos_1;
                    pos3 = obj.pos_2;
                    kVerticesList.Add(pos1);
                    kVerticesList.Add(pos2);
                    kVerticesList.Add(pos3);
                    kTrianglesList.Add(iCount++);
                    kTrianglesList.Add(iCount++);
                    kTrianglesList.Add(iCount++);
                    // Every triangle gets the same fixed UVs, so a texture maps the same way onto
                    // each face whatever its shape or size.
                    kUVList.Add(new Vector2(0, 0));
                    kUVList.Add(new Vector2(0, 1));
                    kUVList.Add(new Vector2(1, 0));
                }
                if (0 < kVerticesList.Count) {
                    Mesh mesh = new Mesh {
                        indexFormat = isIndexFormatUINT32 ? IndexFormat.UInt32 : IndexFormat.UInt16,
                        vertices = kVerticesList.ToArray(),
                        triangles = kTrianglesList.ToArray(),
                        uv = kUVList.ToArray()
                    };
                    CreateModelMesh(mesh, parentTransform, material, ColliderType.NONE);
                }
            } catch (System.Exception e) {
                Debug.Log("stl load fail : " + System.Environment.TickCount + " / " + e.Message);
                kVerticesList.Clear();
                kTrianglesList.Clear();
                kUVList.Clear();
                iCount = 0;
                return false;
            }
            kVerticesList.Clear();
            kTrianglesList.Clear();
            kUVList.Clear();
            iCount = 0;
            return true;
        }

        /// <summary>
        /// Rejects meshes lacking vertices, triangles or UVs by returning null; otherwise it
        /// returns the new renderer so callers can adjust it.
        /// </summary>
        public static Renderer CreateModelMesh(Mesh mesh, Transform parentTransform, Material mat, ColliderType colliderType) {
            if (0 == mesh.vertices.Length || 0 == mesh.triangles.Length || 0 == mesh.uv.Length || null == parentTransform || null == mat) {
                return null;
            }
            // Normals are only computed when the mesh has none, so supplied normals are kept.
            if (0 == mesh.normals.Length) {
                mesh.RecalculateNormals();
            }

            // The child is named after the parent's child count before it is added, giving names
            // 0, 1, 2 as models are added to an empty parent.
            GameObject objMesh = new GameObject(parentTransform.childCount.ToString());
            objMesh.transform.parent = parentTransform;
            objMesh.AddComponent<MeshFilter>().mesh = mesh;
            MeshRenderer meshRenderer = objMesh.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.lightProbeUsage = LightProbeUsage.Off;
            meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
            meshRenderer.material = mat;

            // Any collider added is a trigger; NONE or an unlisted value adds no collider.
            switch (colliderType) {
                case ColliderType.SPHERE:
                    objMesh.AddComponent<SphereCollider>().isTrigger = true;
                    break;
                case ColliderType.BOX:
                    objMesh.AddComponent<BoxCollider>().isTrigger = true;
                    break;
                case ColliderType.MESH:
                    var collider = objMesh.AddComponent<MeshCollider>();
                    // Unity lets a MeshCollider act as a trigger only when it is convex, so convex
                    // is set before isTrigger.
                    collider.convex = true;
                    collider.isTrigger = true;
                    break;
            }
            return meshRenderer;
        }

        public static Renderer CreateImageMesh(string name, List<Vector3> vertices, List<int> triangles, List<Vector2> uvs, Transform parentTransform, Material mat) {
            if (null == vertices || 0 >= vertices.Count || null == triangles || 0 >= triangles.Count || null == uvs || 0 >= uvs.Count || null == parentTransform) {
                return null;
            }
            // All three counts must match, so every index entry has its own vertex and UV, the
            // same unshared layout the builders above produce.
            if (vertices.Count != triangles.Count || vertices.Count != uvs.Count) {
                return null;
            }
            // A default Color32 is all zeros, so every vertex colour starts as transparent black.
            var colors32 = new Color32[vertices.Count];

            Mesh mesh = new Mesh {
                vertices = vertices.ToArray(),
                triangles = triangles.ToArray(),
                uv = uvs.ToArray(),
                colors32 = colors32,
            };
            mesh.RecalculateNormals();

            int childCount = parentTransform.childCount;
            GameObject objMesh = new GameObject(name);
            objMesh.transform.parent = parentTransform;
            // Each new image sits 10 units further along -z than the one before; with 3 existing
            // children the new one goes to z -30.
            objMesh.transform.localPosition = new Vector3(0, 0, -childCount * 10);
            objMesh.AddComponent<MeshFilter>().mesh = mesh;
            MeshRenderer meshRenderer = objMesh.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.lightProbeUsage = LightProbeUsage.Off;
            meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
            meshRenderer.material = mat;
            // Unlike CreateModelMesh, the collider here is fixed: a trigger BoxCollider is always
            // added.
            objMesh.AddComponent<BoxCollider>().isTrigger = true;
            return meshRenderer;
        }
    }
}
