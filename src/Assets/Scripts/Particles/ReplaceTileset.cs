using UnityEngine;

/// <summary>
/// Texture used on reskinnable tile sets.
/// </summary>
public class ReplaceTileset : MonoBehaviour {

    // Use this for initialization
    void Start () {
        SpriteRenderer s = gameObject.GetComponent<SpriteRenderer>();
        string texName = s.sprite.name;
        // The sprite's name must also exist in the current stage atlas. For example, TileSet 2
        // loads Atlases/Stage2Tiles.
        string atlasName = "Atlases/Stage" + GameManager.Instance.TileSet + "Tiles";

        Debug.Log(texName + " " + atlasName);

        s.sprite = GOMacros.loadSpritefromAtlas(this, atlasName, texName);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
