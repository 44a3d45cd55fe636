/*
 * Creates the project's model GameObjects from the FileManager data and parents them under
 * modelBase. Scan, implant and pin models get a millimetre-to-pixel scale, while nerve canals are
 * meshed directly in pixels. Initialize must run first, because most methods use the FileManager
 * and ShaderControl it fetches. The CreateVertexList methods copy each model's triangles into the
 * modelBase frame and cache them by GameObject name. The GetSlice methods then cut a cache, or
 * fresh meshes, with a section plane into 2D segments. Selection and lighting work on per-model
 * materials; density colouring works on fixture mesh instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Math;
using SysaTix.Core.Model;

namespace SysaTix.Content.Project
{
    /// <summary>
    /// Builds and poses the 3D models of a project (cast, antagonist, wax-up, implants, anchor pins, nerve canals)
    /// in the CT-pixel frame of the model base, and cuts them with the CT section planes
    /// </summary>
    public class STLModelManager : MonoBehaviour
    {
        /// <summary>
        /// These are both the GameObject names and the keys under which CacheTriangles stores
        /// triangles, so the GetSlice methods find their caches by them.
        /// </summary>
        private const string CastName = "CAST";
        private const string AntagonistName = "ANTAGONIST";
        private const string RightNerveCanalName = "RIGHT_NERVECANAL";
        private const string LeftNerveCanalName = "LEFT_NERVECANAL";
        /// <summary>
        /// Vertices per ring; each segment between two rings adds 2 triangles per side, so 3 points
        /// give 2 × 8 × 2 = 32 triangles.
        /// </summary>
        private const int NerveCanalSides = 8;

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private FileManager FileMgrInstance = null;
        private ShaderControl ShaderCtrlInstance = null;

        /// <summary>
        /// Filled by the CreateVertexList methods and overwritten by name; a model moved after
        /// caching keeps its old triangles until it is cached again.
        /// </summary>
        private readonly Dictionary<string, List<BaseTriangle>> triangleCaches = new();    // cut triangles by model name

        [SerializeField] private Transform modelBase = null;                   // root of all 3D models
        [SerializeField] private Camera modelCamera = null;                    // the 3D view camera, source of the light
        [SerializeField] private Material textureMaterial = null;              // scan with a texture
        [SerializeField] private Material vertexColorMaterial = null;          // scan with vertex colours (PLY)
        [SerializeField] private Material stlMaterial = null;                  // plain scan, nerve canal
        [SerializeField] private Material fixtureMaterial = null;
        [SerializeField] private Material fixtureColorMaterial = null;         // fixture showing the bone density code
        [SerializeField] private Material abutmentMaterial = null;
        [SerializeField] private Material anchorPinMaterial = null;

        [SerializeField] private Color castColor = Color.white;
        [SerializeField] private Color antagonistColor = Color.white;
        [SerializeField] private Color waxupColor = Color.white;
        [SerializeField] private Color implantColor = Color.white;
        [SerializeField] private Color abutmentColor = Color.white;
        [SerializeField] private Color anchorPinColor = Color.white;
        [SerializeField] private Color selectedFixtureColor = Color.red;
        [SerializeField] private Color selectedAbutmentColor = Color.red;
        [SerializeField] private Color selectedAnchorPinColor = Color.red;
        [SerializeField] private Color nerveCanalColor = Color.red;

        #region Properties
        public bool IsRunWithoutSMD { get; set; }
        /// <summary>
        /// Toggling the base shows or hides every model under it at once.
        /// </summary>
        public bool ModelBaseActive { set { modelBase.gameObject.SetActive(value); } }

        public Color GetCastColor => castColor;
        public Color GetAntagonistColor => antagonistColor;
        public Color GetWaxupColor => waxupColor;
        public Color GetImplantColor => implantColor;
        public Color GetAbutmentColor => abutmentColor;
        public Color GetAnchorPinColor => anchorPinColor;
        public Color GetSelectedFixtureColor => selectedFixtureColor;
        public Color GetSelectedAbutmentColor => selectedAbutmentColor;
        public Color GetSelectedAnchorPinColor => selectedAnchorPinColor;
        public Color GetNerveCanalColor => nerveCanalColor;

        /// <summary>
        /// These read FileManager.Instance directly, so unlike the methods using FileMgrInstance
        /// they work before Initialize.
        /// </summary>
        public ProjectCastData GetCastInfo => FileManager.Instance.ProjCastDataInfo;
        public ProjectCastData GetAntagonistInfo => FileManager.Instance.ProjEZWaxupDataInfo.antagonist;
        /// <summary>
        /// ToArray takes a snapshot of the dictionary values, so callers can loop over it while the
        /// dictionary changes.
        /// </summary>
        public ProjectWaxupData[] GetWaxupInfos => FileManager.Instance.ProjWaxupDatas.Values.ToArray();

        /// <summary>Model packs are in millimetres, the model base in CT pixels</summary>
        private Vector3 MillimeterScale => Vector3.one * ConvertUnitEX.Millimeter2Pixel(1f, FileMgrInstance.CTDataHeadInfo.pixelSpacing);
        #endregion

        /// <summary>
        /// Must run before anything that uses FileMgrInstance or ShaderCtrlInstance; GetComponent
        /// looks for ShaderControl on this same GameObject.
        /// </summary>
        public void Initialize()
        {
            FileMgrInstance = FileManager.Instance;
            ShaderCtrlInstance = GetComponent<ShaderControl>();
        }

        public ProjectWaxupData GetWaxupInfo(string key)
        {
            // A null key returns null instead of the ArgumentNullException a Dictionary would
            // throw; an unknown key also gives null.
            return key != null && FileMgrInstance.ProjWaxupDatas.TryGetValue(key, out ProjectWaxupData waxup) ? waxup : null;
        }

        #region Scan models
        public void CreateCastModel(string orderNo, string projFileName)
        {
            ProjectCastData cast = GetCastInfo;
            // A new GameObject on each call; the previous castModel is not destroyed here.
            cast.castModel = new GameObject(CastName);
            // With IsRunWithoutSMD true, no mesh is loaded, yet the empty object is still posed.
            if (IsRunWithoutSMD == false)
            {
                FileMgrInstance.CastModelLoadBytes(orderNo, projFileName, cast.stlName, cast.offsetPos, textureMaterial, vertexColorMaterial, stlMaterial,
                    (state, mat) => cast.castMaterial = mat);
            }
            // The material is coloured only if the load callback has already set castMaterial by
            // this point.
            PoseScanModel(cast.castModel, cast.castMaterial, cast.position, cast.rotation, castColor);
        }

        public void CreateAntagonistModel(string orderNo, string projFileName)
        {
            ProjectCastData antagonist = GetAntagonistInfo;
            antagonist.castModel = new GameObject(AntagonistName);
            // An antagonist without an stlName gets an empty, posed object.
            if (IsRunWithoutSMD == false && string.IsNullOrEmpty(antagonist.stlName) == false)
            {
                FileMgrInstance.AntagonistModelLoadBytes(orderNo, projFileName, antagonist.stlName, antagonist.offsetPos, textureMaterial, vertexColorMaterial, stlMaterial,
                    (state, mat) => antagonist.castMaterial = mat);
            }
            PoseScanModel(antagonist.castModel, antagonist.castMaterial, antagonist.position, antagonist.rotation, antagonistColor);
        }

        public void CreateAllWaxupModel(string orderNo, string projFileName)
        {
            foreach (var iter in FileMgrInstance.ProjWaxupDatas)
            {
                ProjectWaxupData waxup = iter.Value;
                // The name is LinePosType.WAXUP, an underscore and the dictionary key;
                // GetSliceWaxupModel must be given this full name to find the cache.
                waxup.waxupModel = new GameObject(LinePosType.WAXUP + "_" + iter.Key);
                if (IsRunWithoutSMD == false)
                {
                    FileMgrInstance.WaxupModelLoadBytes(orderNo, projFileName, iter.Key, GetCastInfo.offsetPos, textureMaterial, vertexColorMaterial, stlMaterial,
                        waxup.waxupModel.transform, (state, mat) => waxup.waxupMaterial = mat);
                }
                PoseScanModel(waxup.waxupModel, waxup.waxupMaterial, waxup.position, waxup.rotation, waxupColor);
            }
        }

        /// <summary>
        /// Tubes along the nerve canal points (CT pixels), with the canal diameter (mm)
        /// </summary>
        public void CreateNerveCanalModel()
        {
            CreateNerveCanalModel(FileMgrInstance.ProjRightNerveCanalDatas, RightNerveCanalName);
            CreateNerveCanalModel(FileMgrInstance.ProjLeftNerveCanalDatas, LeftNerveCanalName);
        }

        private void CreateNerveCanalModel(ProjectNerveCanalData nerve, string modelName)
        {
            List<NerveCanalValue> points = nerve.nerveCanals;
            // A tube needs two rings; with fewer points no model is made and nerve.model keeps its
            // old value.
            if (points.Count < 2)
                return;

            float spacing = FileMgrInstance.CTDataHeadInfo.pixelSpacing;
            var rings = new Vector3[points.Count][];
            for (int i = 0; i < points.Count; i++)
            {
                // Built from up and the point's axis direction, this matrix orients the ring's
                // circle, which is laid out around Y.
                Matrix4x4 ring = MathEX.MatrixOfTransformationDirection(Vector3.up, points[i].axisDir.normalized);
                // Half the diameter, in millimetres, converted to CT pixels with the header's
                // pixel spacing.
                float radius = ConvertUnitEX.Millimeter2Pixel(points[i].diameter * 0.5f, spacing);
                rings[i] = new Vector3[NerveCanalSides];
                for (int k = 0; k < NerveCanalSides; k++)
                    rings[i][k] = points[i].position + ring.MultiplyPoint3x4(Quaternion.AngleAxis(360f * k / NerveCanalSides, Vector3.up) * Vector3.forward * radius);
            }

            var triangles = new List<BaseTriangle>();
            for (int i = 1; i < rings.Length; i++)
            {
                for (int k = 0; k < NerveCanalSides; k++)
                {
                    // Wraps the last side back to vertex 0, closing the tube around; the two ends
                    // stay open.
                    int next = (k + 1) % NerveCanalSides;
                    // Two triangles per quad between ring i − 1 and ring i.
                    triangles.Add(new BaseTriangle { pos_0 = rings[i - 1][k], pos_1 = rings[i][k], pos_2 = rings[i][next] });
                    triangles.Add(new BaseTriangle { pos_0 = rings[i - 1][k], pos_1 = rings[i][next], pos_2 = rings[i - 1][next] });
                }
            }

            nerve.model = new GameObject(modelName);
            // A copy, so setting the canal colour leaves the shared stlMaterial unchanged.
            Material material = Instantiate(stlMaterial);
            material.color = nerveCanalColor;
            MeshEX.CreateTriangleModel(triangles, nerve.model.transform, material);
            // No MillimeterScale here, because the ring positions are already CT pixels in
            // modelBase's frame.
            nerve.model.transform.SetParent(modelBase, false);
        }

        private void PoseScanModel(GameObject model, Material material, Vector3 position, Quaternion rotation, Color color)
        {
            // worldPositionStays false makes the local values that follow relative to modelBase.
            model.transform.SetParent(modelBase, false);
            model.transform.localPosition = position;
            model.transform.localRotation = rotation;
            // Scan meshes are in millimetres, so this scale brings them into modelBase's pixel
            // frame.
            model.transform.localScale = MillimeterScale;
            if (material != null)
                material.color = color;
        }
        #endregion

        #region Section slicing
        public void CreateVertexListForCast()
        {
            CacheTriangles(GetCastInfo.castModel);
        }

        public void CreateVertexListForAntagonist()
        {
            CacheTriangles(GetAntagonistInfo.castModel);
        }

        public void CreateVertexListForWaxup()
        {
            foreach (ProjectWaxupData waxup in GetWaxupInfos)
                CacheTriangles(waxup.waxupModel);
        }

        public void CreateVertexListForNerveCanal()
        {
            CacheTriangles(FileMgrInstance.ProjRightNerveCanalDatas.model);
            CacheTriangles(FileMgrInstance.ProjLeftNerveCanalDatas.model);
        }

        private void CacheTriangles(GameObject model)
        {
            // Null models are skipped, which leaves any older cache for that name in place.
            if (model != null)
                triangleCaches[model.name] = Triangles(model.transform.localToWorldMatrix, model.GetComponentsInChildren<MeshFilter>());
        }

        /// <summary>The triangles of meshes whose own transforms are identity under meshToWorld, in the model base's frame</summary>
        private List<BaseTriangle> Triangles(Matrix4x4 meshToWorld, MeshFilter[] meshes)
        {
            // Maps mesh-local points to modelBase-local ones, so the caches stay valid when
            // modelBase itself moves.
            Matrix4x4 toBase = modelBase.worldToLocalMatrix * meshToWorld;
            var triangles = new List<BaseTriangle>();
            foreach (MeshFilter filter in meshes)
            {
                // Reads sharedMesh, so no mesh instance is created.
                Vector3[] vertices = filter.sharedMesh.vertices;
                int[] indices = filter.sharedMesh.triangles;
                // Steps by three; the i + 2 < Length test drops an incomplete final triple.
                for (int i = 0; i + 2 < indices.Length; i += 3)
                {
                    triangles.Add(new BaseTriangle
                    {
                        pos_0 = toBase.MultiplyPoint3x4(vertices[indices[i]]),
                        pos_1 = toBase.MultiplyPoint3x4(vertices[indices[i + 1]]),
                        pos_2 = toBase.MultiplyPoint3x4(vertices[indices[i + 2]]),
                    });
                }
            }
            return triangles;
        }

        public void GetSliceModel(Matrix4x4 meshToWorld, MeshFilter[] meshes, Vector3 center, Vector3 normal, AxisDirection axis, bool partial, ref List<SectionLinePosition> lines, Vector2 planeSize)
        {
            // Recomputes the triangles on every call instead of using a cache, so the meshes'
            // current poses are used each time.
            Slice(Triangles(meshToWorld, meshes), center, normal, axis, partial, lines, planeSize);
        }

        public void GetSliceCastModel(Vector3 center, Vector3 normal, AxisDirection axis, bool partial, ref List<SectionLinePosition> lines, Vector2 planeSize)
        {
            Slice(CachedTriangles(CastName), center, normal, axis, partial, lines, planeSize);
        }

        public void GetSliceAntagonistModel(Vector3 center, Vector3 normal, AxisDirection axis, bool partial, ref List<SectionLinePosition> lines, Vector2 planeSize)
        {
            Slice(CachedTriangles(AntagonistName), center, normal, axis, partial, lines, planeSize);
        }

        public void GetSliceWaxupModel(string waxupName, Vector3 center, Vector3 normal, AxisDirection axis, bool partial, ref List<SectionLinePosition> lines, Vector2 planeSize)
        {
            Slice(CachedTriangles(waxupName), center, normal, axis, partial, lines, planeSize);
        }

        public void GetSliceRNerveCanelModel(Vector3 center, Vector3 normal, AxisDirection axis, bool partial, ref List<SectionLinePosition> lines, Vector2 planeSize)
        {
            Slice(CachedTriangles(RightNerveCanalName), center, normal, axis, partial, lines, planeSize);
        }

        public void GetSliceLNerveCanelModel(Vector3 center, Vector3 normal, AxisDirection axis, bool partial, ref List<SectionLinePosition> lines, Vector2 planeSize)
        {
            Slice(CachedTriangles(LeftNerveCanalName), center, normal, axis, partial, lines, planeSize);
        }

        private List<BaseTriangle> CachedTriangles(string modelName)
        {
            // A name with no cache, or a null name, gives null, which Slice treats as nothing to
            // cut.
            return modelName != null && triangleCaches.TryGetValue(modelName, out List<BaseTriangle> triangles) ? triangles : null;
        }

        /// <summary>
        /// Cuts the triangles with the section plane: segments at z = 0 in the plane's frame (the CT quad's pixels), clipped to the plane
        /// </summary>
        private static void Slice(List<BaseTriangle> triangles, Vector3 center, Vector3 normal, AxisDirection axis, bool partial, List<SectionLinePosition> lines, Vector2 planeSize)
        {
            // Clears the caller's list even when there is nothing to cut, so old segments never
            // remain; lines must not be null.
            lines.Clear();
            if (triangles == null)
                return;

            // Inverting the plane's world matrix puts the plane at z = 0, with its quad in x and
            // y.
            Matrix4x4 toPlane = MathEX.GetMatrixOfTransformationWorld(center, normal, axis, partial).inverse;
            Vector2 half = planeSize * 0.5f;
            // Reused for every triangle, to avoid an allocation per triangle.
            var corners = new Vector3[3];
            foreach (BaseTriangle triangle in triangles)
            {
                corners[0] = toPlane.MultiplyPoint3x4(triangle.pos_0);
                corners[1] = toPlane.MultiplyPoint3x4(triangle.pos_1);
                corners[2] = toPlane.MultiplyPoint3x4(triangle.pos_2);

                int found = 0;
                Vector3 start = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = corners[i], b = corners[(i + 1) % 3];
                    // Each vertex is either above z = 0 or not, so a triangle has 0 or 2 crossing
                    // edges, never 1 or 3; a vertex exactly at 0 counts as below.
                    if ((a.z > 0f) == (b.z > 0f))
                        continue;

                    // a.z / (a.z − b.z) is where z reaches 0: a.z = 2 and b.z = −1 give 2/3.
                    // Because the signs differ, the divisor is never 0.
                    Vector3 cut = Vector3.Lerp(a, b, a.z / (a.z - b.z));
                    // Removes the rounding left in z.
                    cut.z = 0f;
                    // The first crossing is kept; the second completes the segment, which is added
                    // only if part of it lies on the quad.
                    if (found++ == 0)
                        start = cut;
                    else if (ClipToPlane(ref start, ref cut, half))
                        lines.Add(new SectionLinePosition { vStartPos = start, vEndPos = cut });
                }
            }
        }

        /// <summary>Clips a segment to the rectangle ±half (Liang-Barsky)</summary>
        private static bool ClipToPlane(ref Vector3 start, ref Vector3 end, Vector2 half)
        {
            // p and q hold the left, right, bottom and top tests: t0 grows on the entering edges
            // (p < 0) and t1 shrinks on the leaving ones (p > 0).
            Vector3 d = end - start;
            float[] p = { -d.x, d.x, -d.y, d.y };
            float[] q = { start.x + half.x, half.x - start.x, start.y + half.y, half.y - start.y };
            float t0 = 0f, t1 = 1f;
            for (int i = 0; i < 4; i++)
            {
                // p = 0 means the segment is parallel to that edge: lying outside it (q < 0)
                // rejects the segment, lying inside leaves t unchanged.
                if (p[i] == 0f)
                {
                    if (q[i] < 0f)
                        return false;
                    continue;
                }
                float r = q[i] / p[i];
                if (p[i] < 0f)
                    t0 = Mathf.Max(t0, r);
                else
                    t1 = Mathf.Min(t1, r);
            }
            // An empty overlap means the segment misses the rectangle.
            if (t0 > t1)
                return false;

            // Example: half (10,10), start (−20,0) and end (0,0) give t0 = 0.5 and t1 = 1, so the
            // segment becomes (−10,0) to (0,0). origin is kept because start is overwritten before
            // end is computed.
            Vector3 origin = start;
            start = origin + d * t0;
            end = origin + d * t1;
            return true;
        }
        #endregion

        #region Implant
        /// <summary>
        /// Returns null for an unknown tooth number; materials are recoloured only where they
        /// exist.
        /// </summary>
        public ProjectImplantData SelectingImplantModel(int teeth, bool isSelect)
        {
            if (FileMgrInstance.ProjImplantDatas.TryGetValue(teeth, out ProjectImplantData data) == false)
                return null;

            if (data.fixtureMaterial != null)
                data.fixtureMaterial.color = isSelect ? selectedFixtureColor : implantColor;
            if (data.abutmentMaterial != null)
                data.abutmentMaterial.color = isSelect ? selectedAbutmentColor : abutmentColor;
            return data;
        }

        public void SetPositionImplant(ProjectImplantData data, Vector3 position)
        {
            if (data.stlModel != null)
                data.stlModel.transform.localPosition = position;
        }

        public void SetRotationImplant(ProjectImplantData data, Quaternion rotation)
        {
            if (data.stlModel != null)
                data.stlModel.transform.localRotation = rotation;
        }

        /// <summary>Spins the fixture and abutment about the implant's long axis</summary>
        public void SetYawImplant(ProjectImplantData data, float yaw)
        {
            if (data.stlModel == null)
                return;

            // Relies on the child names made in BuildImplantModel; the yaw turns both children
            // about the root's Y axis and leaves the root's own rotation alone.
            data.stlModel.transform.Find("IMPLANT").localRotation = Quaternion.Euler(0f, yaw, 0f);
            data.stlModel.transform.Find("ABUTMENT").localRotation = Quaternion.Euler(0f, yaw, 0f);
        }

        public void CreateImplantModel(ProjectImplantData data, Action<bool> onNext = null)
        {
            // The collider is fitted to the meshes at the origin; parenting, scale and pose then
            // move the root and its collider together.
            bool isSuccess = BuildImplantModel(data.currentImplantCode, data);
            AddPickCollider(data.stlModel);
            data.stlModel.transform.SetParent(modelBase, false);
            data.stlModel.transform.localScale = MillimeterScale;
            SetPositionImplant(data, data.currentPosition);
            SetRotationImplant(data, data.currentRotation);
            // The total yaw is the stored yaw plus the key-input offset.
            SetYawImplant(data, data.currentRotateYaw + data.currentYawKeyInput);
            // Invoked at once, with the flag BuildImplantModel returned.
            onNext?.Invoke(isSuccess);
        }

        public void CreateImplantUIModel(string implantCode, ProjectImplantData data, Transform parent)
        {
            // No collider and no millimetre scale, and the success flag is dropped; this copy sits
            // under the given parent.
            BuildImplantModel(implantCode, data);
            data.stlModel.transform.SetParent(parent, false);
        }

        /// <summary>
        /// (Re)builds the implant model at the origin: root "IMPLANT_n", fixture "IMPLANT" and "ABUTMENT"
        /// </summary>
        private bool BuildImplantModel(string implantCode, ProjectImplantData data)
        {
            // Removes any earlier model and its three material instances; Unity destroys them at
            // the end of the frame.
            DestroyModel(data.stlModel, data.fixtureMaterial, data.fixColorMaterial, data.abutmentMaterial);

            data.stlModel = new GameObject(LinePosType.IMPLANT + "_" + data.teethNumber) { tag = "IMPLANT" };
            Transform fixture = new GameObject("IMPLANT").transform;
            fixture.SetParent(data.stlModel.transform);
            Transform abutment = new GameObject("ABUTMENT").transform;
            abutment.SetParent(data.stlModel.transform);

            // Per-implant copies, so selection and density colours affect only this implant.
            data.fixtureMaterial = Instantiate(fixtureMaterial);
            data.fixtureMaterial.color = implantColor;
            data.fixColorMaterial = Instantiate(fixtureColorMaterial);
            data.abutmentMaterial = Instantiate(abutmentMaterial);
            data.abutmentMaterial.color = abutmentColor;
            // A fresh fixture uses the plain material, so density display is off.
            data.isDensityOn = false;

            ImplantDetail detail = FileMgrInstance.GetImplantBrandDetailDataByCode(data.currentCompanyCode, data.currentBrandCode, implantCode);
            // An unknown implant code gives a null detail, and so a null header for the loader.
            ModelPackHeader header = detail != null ? FileMgrInstance.GetImplantBrandModelDataByCode(data.currentCompanyCode, data.currentBrandCode, detail) : null;

            bool isSuccess = true;
            // Both loads must report SUCCESS; only callbacks that run before this method returns
            // can clear the flag.
            FileMgrInstance.ImplantModelLoadBytes(data, header, fixture, (state) => isSuccess &= state == FileLoadState.SUCCESS);
            FileMgrInstance.AbutmentModelLoadBytes(data, data.currentDiameter, abutment, (state) => isSuccess &= state == FileLoadState.SUCCESS);
            return isSuccess;
        }

        /// <summary>
        /// Bone density colour code: the CT values at the fixture's vertices as vertex colours of the colour material
        /// </summary>
        public void DisplayDensityOfSelectedImplant(ProjectImplantData data)
        {
            if (data.stlModel == null)
                return;

            foreach (MeshFilter filter in data.stlModel.transform.Find("IMPLANT").GetComponentsInChildren<MeshFilter>())
            {
                // Takes the fixture vertices into modelBase's frame, the CT-pixel frame that
                // SampleCT reads.
                Matrix4x4 toBase = modelBase.worldToLocalMatrix * filter.transform.localToWorldMatrix;
                // MeshFilter.mesh gives this filter its own mesh instance, so the colours do not
                // reach the shared mesh.
                Mesh mesh = filter.mesh;
                mesh.colors32 = mesh.vertices.Select(v => DensityColor(SampleCT(toBase.MultiplyPoint3x4(v)))).ToArray();
                // Vertex colours show only with the colour material, so each renderer is switched
                // to it.
                filter.GetComponent<Renderer>().material = data.fixColorMaterial;
            }
            data.isDensityOn = true;
        }

        public void ClearDensityOfSelectedImplant(ProjectImplantData data)
        {
            if (data.stlModel == null)
                return;

            // Puts the plain fixture material back on every renderer under the fixture.
            foreach (Renderer renderer in data.stlModel.transform.Find("IMPLANT").GetComponentsInChildren<Renderer>())
                renderer.material = data.fixtureMaterial;
            data.isDensityOn = false;
        }

        /// <summary>Soft bone red, dense bone green</summary>
        private static Color32 DensityColor(byte value)
        {
            // A value of 0 gives (255,0,0), 255 gives (0,255,0) and 128 gives (127,128,0).
            return new Color32((byte)(255 - value), value, 0, 255);
        }

        /// <summary>
        /// The interpolated CT value at a point of the CT-pixel frame (voxel mapping of CTSectionManager.CreateSectionTexture)
        /// </summary>
        private byte SampleCT(Vector3 point)
        {
            CTDataHead head = FileMgrInstance.CTDataHeadInfo;
            // Headers at version 10201 or later store the depth scale; older ones derive it, so
            // thickness 0.5 with spacing 0.25 gives 2.
            float depthScale = FileMgrInstance.GetCTDHeaderVersion >= 10201u ? head.CTDepthScale : head.thickness / head.pixelSpacing;
            Vector3 scale = new Vector3(head.CTWidthScale, depthScale, head.CTHeightScale);
            Vector3 size = new Vector3(head.CTWidth, head.CTDepth, head.CTHeight);

            // The volume is centred on the origin, with y and z running against the depth and
            // height indices. Width 400 at scale 1 puts x = 0 at index 200; depth 300 at scale 2
            // puts y = 0 at 150, and a larger y gives a lower index. Each index is passed to
            // BoundaryCheckValue with 0 and size − 1.
            Vector3 index = new Vector3(
                MathEX.BoundaryCheckValue((int)((point.x + head.CTWidth * 0.5f * scale.x) / scale.x), 0, head.CTWidth - 1),
                MathEX.BoundaryCheckValue((int)((head.CTDepth * 0.5f * scale.y - point.y) / scale.y), 0, head.CTDepth - 1),
                MathEX.BoundaryCheckValue((int)((head.CTHeight * 0.5f * scale.z - point.z) / scale.z), 0, head.CTHeight - 1));
            var pixels = FileMgrInstance.CTPixels;
            return InterpolationEX.CalculateTrilinearInterpolationPixelValue(ref index, ref point, ref size, ref scale, ref pixels, true);
        }
        #endregion

        #region Anchor pin
        /// <summary>
        /// Unknown pin numbers return null.
        /// </summary>
        public ProjectAnchorPinData SelectingAnchorPinModel(int pin, bool isSelect)
        {
            if (FileMgrInstance.ProjAnchorPinDatas.TryGetValue(pin, out ProjectAnchorPinData data) == false)
                return null;

            if (data.anchorPinMaterial != null)
                data.anchorPinMaterial.color = isSelect ? selectedAnchorPinColor : anchorPinColor;
            return data;
        }

        public void SetPositionAnchorPin(ProjectAnchorPinData data, Vector3 position)
        {
            if (data.stlModel != null)
                data.stlModel.transform.localPosition = position;
        }

        public void SetRotationAnchorPin(ProjectAnchorPinData data, Quaternion rotation)
        {
            if (data.stlModel != null)
                data.stlModel.transform.localRotation = rotation;
        }

        public void CreateAnchorPinModel(ProjectAnchorPinData data, Action<bool> onNext = null)
        {
            // Same order as CreateImplantModel, without the yaw step.
            bool isSuccess = BuildAnchorPinModel(data);
            AddPickCollider(data.stlModel);
            data.stlModel.transform.SetParent(modelBase, false);
            data.stlModel.transform.localScale = MillimeterScale;
            SetPositionAnchorPin(data, data.currentPosition);
            SetRotationAnchorPin(data, data.currentRotation);
            onNext?.Invoke(isSuccess);
        }

        public void CreateAnchorPinUIModel(string pinType, ProjectAnchorPinData data, Transform parent)
        {
            BuildAnchorPinModel(data);
            data.stlModel.transform.SetParent(parent, false);
        }

        /// <summary>(Re)builds the pin model at the origin: root "ANCHORPIN_n", the meshes right under it</summary>
        private bool BuildAnchorPinModel(ProjectAnchorPinData data)
        {
            DestroyModel(data.stlModel, data.anchorPinMaterial);

            data.stlModel = new GameObject(LinePosType.ANCHORPIN + "_" + data.pinNumber) { tag = "ANCHORPIN" };
            data.anchorPinMaterial = Instantiate(anchorPinMaterial);
            data.anchorPinMaterial.color = anchorPinColor;

            bool isSuccess = false;
            // Success means the callback reported LOAD_OK before this method returned; if it has
            // not run by then, false is returned.
            FileMgrInstance.AnchorPinModelLoadBytes(data, data.stlModel.transform, (state) => isSuccess = state == FileLoadState.LOAD_OK);
            return isSuccess;
        }
        #endregion

        #region Common
        private static void DestroyModel(GameObject model, params Material[] materials)
        {
            // Unity defers Destroy to the end of the frame, so the old object still exists while
            // its replacement is built.
            if (model != null)
                Destroy(model);
            foreach (Material material in materials)
            {
                if (material != null)
                    Destroy(material);
            }
        }

        /// <summary>A trigger box around the model's meshes on its root, where picking reads the tag and name</summary>
        private static void AddPickCollider(GameObject model)
        {
            // A default Bounds starts at the origin with zero size, so the box always contains the
            // root's origin: meshes spanning (1,1,1)–(2,2,2) give a box from (0,0,0) to (2,2,2).
            var bounds = new Bounds();
            foreach (MeshFilter filter in model.GetComponentsInChildren<MeshFilter>())
            {
                // These are mesh-local bounds, without each child's own transform applied; a model
                // with no meshes gets a zero-size box.
                bounds.Encapsulate(filter.sharedMesh.bounds.min);
                bounds.Encapsulate(filter.sharedMesh.bounds.max);
            }
            var box = model.AddComponent<BoxCollider>();
            box.center = bounds.center;
            box.size = bounds.size;
            // A trigger does not push other colliders, while ray casts still find it unless they
            // are set to ignore triggers.
            box.isTrigger = true;
        }

        /// <summary>The light of every model comes from the 3D view camera</summary>
        public void SetLightDirectionAll()
        {
            // One camera rotation is shared by all models, so every model is lit from the view
            // direction.
            Quaternion cameraRotation = modelCamera.transform.rotation;

            SetLightDirection(GetCastInfo.castModel, cameraRotation, GetCastInfo.castMaterial);
            SetLightDirection(GetAntagonistInfo.castModel, cameraRotation, GetAntagonistInfo.castMaterial);
            foreach (ProjectWaxupData waxup in GetWaxupInfos)
                SetLightDirection(waxup.waxupModel, cameraRotation, waxup.waxupMaterial);
            foreach (ProjectImplantData implant in FileMgrInstance.ProjImplantDatas.Values)
            {
                // Implants go through a separate ShaderControl call that receives all three of
                // their materials.
                if (implant.stlModel != null)
                    ShaderCtrlInstance.SetLightDirectionImplant(implant.stlModel.transform, cameraRotation, implant.fixtureMaterial, implant.fixColorMaterial, implant.abutmentMaterial);
            }
            // No null check is needed here, because SetLightDirection skips null models.
            foreach (ProjectAnchorPinData pin in FileMgrInstance.ProjAnchorPinDatas.Values)
                SetLightDirection(pin.stlModel, cameraRotation, pin.anchorPinMaterial);
        }

        private void SetLightDirection(GameObject model, Quaternion cameraRotation, Material material)
        {
            if (model != null)
                ShaderCtrlInstance.SetLightDirection(model.transform, cameraRotation, material);
        }
        #endregion
    }
}
