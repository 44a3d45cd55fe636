// The Project scene's builder (see Scenes.cs).
using SysaTix.Content.Project;
using SysaTix.Core.Defines;
using UnityEngine;

namespace SysaTix.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// One object holding the project's controls and managers; the 3D models live under "ModelBase" in CT pixels,
        /// each CT view is a holder with its camera and section quad, scaled so that at its reset size (times the pixel rate, 0.4 at
        /// 0.5 mm) the camera shows the section with a small margin, within ViewControl's size limits (1 to 2.5; 70 to 250 in 3D).
        /// </summary>
        private static void Project()
        {
            var root = new GameObject("SurgeryControl");
            var surgery = root.AddComponent<SurgeryControl>();
            root.AddComponent<ProjectControl>();
            var view = root.AddComponent<ViewControl>();
            root.AddComponent<ShaderControl>();
            root.AddComponent<OrderManager>();
            var ct = root.AddComponent<CTSectionManager>();
            var stl = root.AddComponent<STLModelManager>();
            root.AddComponent<ImplantManager>();
            root.AddComponent<AnchorPinManager>();

            CTShaderInfo[] filters =
            {
                new CTShaderInfo { languageIndex = 35001, ctShaderNormal = Shader.Find("SysaTix/CTNormal"), ctLocalFilter = Shader.Find("SysaTix/CTNormalLocal") },
                new CTShaderInfo { languageIndex = 35002, ctShaderNormal = Shader.Find("SysaTix/CTBone"), ctLocalFilter = Shader.Find("SysaTix/CTBoneLocal") },
                new CTShaderInfo { languageIndex = 35003, ctShaderNormal = Shader.Find("SysaTix/CTGrayScale"), ctLocalFilter = Shader.Find("SysaTix/CTGrayScaleLocal") },
            };
            Set(surgery, "ctShaderInfos", filters);

            string[] views = { "Top", "Side", "Front" };
            float[] sizes = { 3.0f, 4.0f, 4.0f };
            for (int i = 0; i < views.Length; i++)
            {
                var holder = new GameObject("View" + views[i]);
                holder.transform.position = new Vector3(1000f * (i + 1), 0f, 0f);
                holder.transform.localScale = Vector3.one * 0.025f;
                var camera = new GameObject("camera" + views[i]).AddComponent<Camera>();
                camera.transform.SetParent(holder.transform, false);
                camera.transform.localPosition = new Vector3(0f, 0f, -400f); // 10 world units before the section, past the near clip plane
                camera.orthographicSize = sizes[i];
                var section = new GameObject("Section" + views[i]);
                section.transform.SetParent(holder.transform, false);
                section.layer = LayerMask.NameToLayer("CT_" + views[i]);
                var quad = new GameObject("MPR" + views[i]);
                quad.transform.SetParent(section.transform, false);
                quad.layer = section.layer;
                quad.AddComponent<MeshFilter>();
                quad.AddComponent<MeshRenderer>().material = new Material(filters[0].ctShaderNormal);
                quad.SetActive(false);
                Set(view, "camera" + views[i], camera);
                Set(ct, "renderer" + views[i], quad.GetComponent<MeshRenderer>());
                Set(ct, "transform" + views[i], section.transform);
            }

            var preset = new GameObject("ModelCamPreset");
            var model = new GameObject("cameraModel").AddComponent<Camera>();
            model.transform.SetParent(preset.transform, false);
            model.transform.localPosition = new Vector3(0f, 0f, -500f);
            model.orthographicSize = 250f;
            var gizmo = new GameObject("cameraGizmo").AddComponent<Camera>();
            gizmo.transform.SetParent(preset.transform, false);
            gizmo.transform.localPosition = model.transform.localPosition;
            gizmo.orthographicSize = model.orthographicSize;
            Set(view, "cameraModel", model);
            Set(view, "cameraGizmo", gizmo);
            Set(view, "modelCamPresetTransform", preset.transform);

            Set(stl, "modelBase", new GameObject("ModelBase").transform);
            Set(stl, "modelCamera", model);
            Set(stl, "textureMaterial", new Material(Shader.Find("SysaTix/ModelTexture")));
            Set(stl, "vertexColorMaterial", new Material(Shader.Find("SysaTix/ModelVertexColor")));
            Set(stl, "stlMaterial", new Material(Shader.Find("SysaTix/Model")));
            Set(stl, "fixtureMaterial", new Material(Shader.Find("SysaTix/Implant")));
            Set(stl, "fixtureColorMaterial", new Material(Shader.Find("SysaTix/ImplantVertexColor")));
            Set(stl, "abutmentMaterial", new Material(Shader.Find("SysaTix/Implant")));
            Set(stl, "anchorPinMaterial", new Material(Shader.Find("SysaTix/Implant")));
        }
    }
}
