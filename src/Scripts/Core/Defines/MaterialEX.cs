using UnityEngine;

namespace SysaTix.Core.Defines
{
    public static class MaterialEX
    {
        /// <summary>
        /// Sets the alpha of the material colour
        /// </summary>
        public static void SetAlpha(this Material material, float alpha)
        {
            Color color = material.color;
            color.a = alpha;
            material.color = color;
        }
    }
}
