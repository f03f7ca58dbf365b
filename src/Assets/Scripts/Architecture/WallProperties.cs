using UnityEngine;

public class WallProperties : MonoBehaviour {

    //Which Room The Wall belongs to.
    public RoomBehaviour Parent = null;

    /// <summary>
    /// Which side of the parent room this wall sits on; ALL by default.
    /// </summary>
    public RoomBehaviour.WallLoc Location = RoomBehaviour.WallLoc.ALL;

    public bool IsCorner = false;

    public bool IsDoor = false;

    // Use this for initialization
    private void Awake () {
	}

    void Start () {
        
    }
    	
}
