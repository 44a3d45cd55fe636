/*
 * Serializable pair of pixel dimensions, width and height, used to store a screen resolution
 * option.
 */
using UnityEngine;

namespace SysaTix.Content.Option
{
    [System.Serializable]
    public struct ResolutionInfo
    {
        public int width;
        public int height;

        public ResolutionInfo(int width, int height) {
            this.width = width;
            this.height = height;
        }
    }
}
