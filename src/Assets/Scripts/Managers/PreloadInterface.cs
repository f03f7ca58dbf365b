/*
 * Holds sprite and folder path lists for preloading. LoadAssetsFromBehaviours calls PreloadAssets
 * on every IPreloadable on this object or its children, and logs each one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreloadInterface : MonoBehaviour
{
    public List<string> PreloadFolders = new List<string>();
    public List<string> PreloadSprites = new List<string>();

    void Awake()
    {

    }

    public void LoadAssetsFromBehaviours()
    {
        IPreloadable[] preloadables = gameObject.GetComponentsInChildren<IPreloadable>();
        foreach (IPreloadable p in preloadables)
        {
            Trace.Log("Preload " + p);
            p.PreloadAssets();
        }
    }
}
