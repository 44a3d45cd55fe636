/*
 * Recursively applies a layer or a tag to a GameObject and every descendant, depth first through
 * Transform children.
 */
using UnityEngine;

namespace SysaTix.Core.Defines
{
    public static class LayerEX
    {
        public static void ChangeLayers(GameObject go, int layer)
        {
            go.layer = layer;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                ChangeLayers(go.transform.GetChild(i).gameObject, layer);
            }
        }

        /// <summary>
        /// Unity throws if the tag is not defined in the project's tag list.
        /// </summary>
        public static void ChangeTags(GameObject go, string tag)
        {
            go.tag = tag;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                ChangeTags(go.transform.GetChild(i).gameObject, tag);
            }
        }
    }
}
