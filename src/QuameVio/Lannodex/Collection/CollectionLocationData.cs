/*
 * Serializable description of one collection location: ids, image filenames and its required level
 * number.
 */
using System;

namespace QuameVio.Lannodex.Collection
{
    [Serializable]
    public struct CollectionLocationData
    {
        public string Id;
        public string NameLocalizationId;
        public string ThumbnailFilename;
        public string TextureFilename;
        public int RequiredLevelNumber;
    }
}
