/*
 * Serializable animation settings for a collection character: prefab or atlas textures, resource
 * path, animator type.
 */
using System;

namespace QuameVio.Lannodex
{
    [Serializable]
    public struct CollectionNpcAnimationData
    {
        public bool UsePrefab;
        public string AtlasFilename;
        public string[] TextureFilenames;
        public string animResourcePath;
        public int animatorNpcType;
    }
}
