/*
 * Instantiates the RandomMissionUI prefab from Resources in Awake and switches its gamepad, UI and
 * transition canvases to screen-space overlay. Doing this in Awake means the canvases exist before
 * scripts look them up by name in Start.
 */
using UnityEngine;

public class RandomMissionUILoader : MonoBehaviour
{
    private GameObject _randomUI;

	// Use this for initialization
	void Awake()
    {
        _randomUI = (GameObject)Instantiate(Resources.Load("UI/InGame/RandomMissionUI"));
        _randomUI.transform.Find("CanvasGamepad").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        _randomUI.transform.Find("CanvasUI").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        _randomUI.transform.Find("CanvasTransition").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
    }

    void Start()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {

    }
}
