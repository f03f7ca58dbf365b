/*
 * Shows the PopupControls panel on first run, detected by GAMEPAD still returning its -1 default.
 * DoKey stores 1 and DoTouch stores 0, so the popup stays hidden later; each then hides it, loads
 * the Tutorial scene and logs the choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlInit : MonoBehaviour
{
    private GameObject _popup = null;

	private void Start ()
	{
        _popup = gameObject.transform.Find("PopupControls").gameObject;

        if (DataMaskManager.GetDecryptedInt("GAMEPAD", -1) == -1)
        {
            _popup.SetActive(true);
        }
	}

    public void DoKey()
    {
        DataMaskManager.SetEncryptedInt("GAMEPAD", 1);
        _popup.SetActive(false);
        GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("Tutorial");
        AnalyticsManager.Instance.LogFTUEGeneric("Control Choice", "Gamepad");
    }

    public void DoTouch()
    {
        DataMaskManager.SetEncryptedInt("GAMEPAD", 0);
        _popup.SetActive(false);
        GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("Tutorial");
        AnalyticsManager.Instance.LogFTUEGeneric("Control Choice", "Swipe");
    }
}
