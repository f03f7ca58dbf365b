/*
 * Shows a rating prompt only when the saved counters allow it, and lets the player rate, postpone
 * or decline. A pending value of 0 allows the prompt after 15 plays. A value of 1, set by OnLater
 * along with resetting plays to 0, allows it again after 7 more plays. A value of 2, set by OnRate
 * or OnNever, stops it for good.
 */
using UnityEngine;

public class PopupRateHandler : MonoBehaviour {

	private GameObject _image;
	private GameObject _title;
	private GameObject _message;
	private GameObject _dim;

	// Use this for initialization
	void Awake ()
    {
        _image = gameObject.transform.Find("Image").gameObject;
		_dim = gameObject.transform.Find ("Dim").gameObject;

		_title = _image.transform.Find ("Title").gameObject;
		_message = _image.transform.Find ("Text").gameObject;

		bool ratePossible = SaveManager.Instance.GetRatingPlays () >= 15 && SaveManager.Instance.GetRatingPending () == 0;
		bool rateLaterPossible = SaveManager.Instance.GetRatingPlays () >= 7 && SaveManager.Instance.GetRatingPending () == 1;

		// With pending 2, too few plays, or web demo mode active, the popup removes itself before
		// it opens.
		if (!(ratePossible || rateLaterPossible) || SaveManager.WebDemoMode) {
			GameObject.Destroy (gameObject);
		}
	}

	void Start () { OpenPopup (); }
	void Update () { }

	public void OpenPopup()
    {
		GOMacros.SetScale (_image, 0, 0, 0);
		LeanTween.scale (_image, new Vector3 (1, 1, 1), 0.15f);
	}

	public void ClosePopup()
	{
		LeanTween.scale (_image, new Vector3 (0, 0, 0), 0.15f).setOnComplete( () => {
			GameObject.Destroy (gameObject);
		});
	}

	public void OnRate()
	{
		// The store page opens only after the shrink tween completes.
		LeanTween.scale (_image, new Vector3 (0, 0, 0), 0.15f).setOnComplete( () => {
			openNativeStore();
			SaveManager.Instance.SetRatingPending ( 2 );
			GameObject.Destroy (gameObject);
		});
	}

	public void OnLater()
	{
		SaveManager.Instance.SetRatingPending ( 1 );
		SaveManager.Instance.SetRatingPlays (0);

		ClosePopup ();
	}

	public void OnNever()
	{
		SaveManager.Instance.SetRatingPending ( 2 );
		ClosePopup ();
	}

	private void openNativeStore()
	{
		Application.OpenURL ("http://play.google.com/store/apps/details?id=com.vallalor.agentaliens");
	}
}
