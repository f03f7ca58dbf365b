/*
 * Caches assets loaded from Unity's Resources folders so each path is read from disk only once per
 * session. A lazily created singleton owns two dictionaries: one shared by all single-object
 * loaders and one for multi-sprite atlases. Each loader checks its dictionary first and, on a
 * miss, loads the asset, stores it and returns it. Because the shared cache is keyed by path
 * alone, the first loader to touch a path decides which object is stored there.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetManager 
{
    static AssetManager _instance;

    Dictionary<string, Object> _resources;
    Dictionary<string, Sprite[]> _atlases;

    public AssetManager()
    {
		Trace.Log( "NEW ASSET MANAGER" );
    }
	
	/// <summary>
	/// Creating the instance and calling init together guarantees both dictionaries exist before
	/// any loader runs.
	/// </summary>
	static public AssetManager Instance {
		get {
			if(_instance == null)
			{
				_instance = new AssetManager();
				_instance.init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Replaces both caches, so calling it again drops every cached reference.
	/// </summary>
	public void init()
	{
        _resources = new Dictionary<string, Object>();
        _atlases = new Dictionary<string, Sprite[]>();
	}

    public Object Load(string path)
    {
        Object t = null;
        // On a miss a null result is also added, so later calls for a missing path return null
        // from the cache without retrying Resources.Load.
        if(_resources.TryGetValue(path, out t))
        {
            return t;
        }
        else
        {
            t = Resources.Load(path);
            _resources.Add(path, t);
            return t;
        }
    }

    public Sprite LoadSprite(string path)
    {
        Object t = null;
        if(_resources.TryGetValue(path, out t))
        {
            // The `as` cast yields null when this path was first cached as a different asset type,
            // for example by a plain Load call.
            return t as Sprite;
        }
        else
        {
            t = Resources.Load<Sprite>(path);
            _resources.Add(path, t);
            return t as Sprite;
        }
    }
    
    public Material LoadMaterial(string path)
    {
        Object t = null;
        if(_resources.TryGetValue(path, out t))
        {
            return t as Material;
        }
        else
        {
            t = Resources.Load<Material>(path);
            _resources.Add(path, t);
            return t as Material;
        }
    }

    public Texture LoadTexture(string path)
    {
        Object t = null;
        if(_resources.TryGetValue(path, out t))
        {
            return t as Texture;
        }
        else
        {
            t = Resources.Load<Texture>(path);
            _resources.Add(path, t);
            return t as Texture;
        }
    }

    public RuntimeAnimatorController LoadRuntimeAnimatorController(string path)
    {
        Object t = null;
        if(_resources.TryGetValue(path, out t))
        {
            return t as RuntimeAnimatorController;
        }
        else
        {
            t = Resources.Load<RuntimeAnimatorController>(path);
            _resources.Add(path, t);
            return t as RuntimeAnimatorController;
        }
    }

    /// <summary>
    /// Kept apart from the shared cache because one path maps to every sprite under it (LoadAll),
    /// not to a single object.
    /// </summary>
    public Sprite[] LoadSpriteAtlas(string path)
    {
        Sprite[] t = null;
        if(_atlases.TryGetValue(path, out t))
        {
            return t;
        }
        else
        {
            t = Resources.LoadAll<Sprite>(path);
            _atlases.Add(path, t);
            return t;
        }
    }
}
