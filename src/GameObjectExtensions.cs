using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the layer of the object and of every child below it; inactive children and what is
    /// under them are skipped unless includeInactive.
    /// </summary>
    public static void SetLayerForChildren(this GameObject gameObject, int layer, bool includeInactive)
    {
        gameObject.layer = layer;
        Transform parent = gameObject.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            if (includeInactive || child.activeSelf)
            {
                child.SetLayerForChildren(layer, includeInactive);
            }
        }
    }
}
