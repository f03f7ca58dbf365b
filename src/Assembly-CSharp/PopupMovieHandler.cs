/*
 * Plays a series of animated clips one after another inside a popup, then either shows a dialog or
 * closes itself. Start loads and instantiates every clip up front as inactive children of the
 * Image child. After a short delay, OpenPopup grows the image and hands control to addMovie. Each
 * clip end arrives at onMovieEnd, which advances _currentIndex, destroys the previous clip and
 * adds the next one. Dismissing a dialog goes back through the same path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GAF.Core;

public partial class PopupMovieHandler : MonoBehaviour {

	private GameObject _image;
	private GameObject _dim;

	private Vector3 _screenScale;

	public bool HoldLast = true;
	public string[] MoviePaths = new string[] {"Movies/roughs_small/roughs_small_baked", "Movies/roughs_small/roughs_small_baked", "Movies/roughs_small/roughs_small_baked"};
	public string[] MovieDialog = new string[] { "", "This is your secret mission: Rescue your fellow aliens And fight your way out!", "" };

	private List<UnityEngine.Object> _moviePrefabs;
	private List<GameObject> _movieObjects;
	private int _currentIndex;

	private bool _cancelled = false;

	void Awake() {
		_image = gameObject.transform.Find ("Image").gameObject;
		_dim = gameObject.transform.Find ("Dim").gameObject;

		// Scaling is relative to a 1.77 aspect. A 16:9 screen (about 1.778) gives a factor near
		// 1.0 and a final scale near 0.9, while 4:3 (1.333) gives about 0.75 and a scale near
		// 0.68.
		float aspect = Camera.main.aspect / 1.77f;
		_screenScale = new Vector3 (0.9f * aspect, 0.9f * aspect, 1.0f);
	}

	// Use this for initialization
	void Start () {
		// The image starts at zero size so the tween in OpenPopup grows it from nothing.
		GOMacros.SetScale (_image, 0, 0, 0);

		_moviePrefabs = new List<UnityEngine.Object> ();
		_movieObjects = new List<GameObject>();

		foreach( string moviePath in MoviePaths ) {
			UnityEngine.Object newMoviePrefab = AssetManager.Instance.Load(moviePath);
			_moviePrefabs.Add (newMoviePrefab);

			GameObject newMovie = (GameObject)Instantiate(newMoviePrefab);
			_movieObjects.Add ( newMovie );
			// Passing false keeps the clip's local transform instead of preserving its world
			// position under the new parent.
			newMovie.transform.SetParent( _image.transform, false);
            newMovie.SetActive( false );
		}

		_currentIndex = 0;

		LeanTween.delayedCall( 0.33f, this.OpenPopup );
	}

	// Update is called once per frame
	void Update () { }

	public void OpenPopup()
	{
		LeanTween.scale (_image, _screenScale, 0.15f).setOnComplete (this.addMovie);

		if (name == "0_Intro")
			AnalyticsManager.Instance.LogFTUEGeneric("Start Ehdi Animation");
	}

	private void onDialogEnd() {
		onMovieEnd (null);
	}

	void onMovieEnd( GAFInternal.Core.GAFBaseClip clip )
    {
		// After the last clip, _currentIndex equals the clip count. With three clips it becomes 3,
		// so the check below reads MovieDialog[3] and needs a fourth entry to show a dialog. The
		// last clip is not destroyed, so it stays on screen until the whole popup is destroyed.
		_currentIndex++;
		if( _currentIndex < _movieObjects.Count ) {
            GameObject.Destroy( _movieObjects[ _currentIndex-1 ] );
			addMovie ();
		}
		else
        {

			// _cancelled is set only when the shrink tween in ClosePopup finishes.
			if( !_cancelled ) {
				if( HoldLast ) {
					if (_currentIndex < MovieDialog.Length && MovieDialog[_currentIndex].Length > 0) {
						makeDialog ();
					} else {
						LeanTween.delayedCall( 1.0f, this.ClosePopup );
					}
				} else {
					LeanTween.delayedCall( 0.16f, this.ClosePopup );
				}
			}
		}
    }

	void makeDialog()
	{
		// The canvas is created and named once; later calls find it by that name and reuse it.
		if (GameObject.Find ("CanvasDialog") == null) {
			GameObject canvasDialogSource = (GameObject)Instantiate (AssetManager.Instance.Load ("UI/Dialog/CanvasDialog"));
			canvasDialogSource.name = "CanvasDialog";
			canvasDialogSource.GetComponent<Canvas> ().worldCamera = Camera.main;
		}

		string message = LocalizableText.getLocalTextAt (MovieDialog [_currentIndex]);
		DialogBoxHandler dialog = DialogManager.Instance.CreateDialog( GameObject.Find("CanvasDialog"), "UI/Dialog/alienguy_ex1", message);
		// Dismissing the dialog calls onMovieEnd again, which advances the index once more.
		dialog.AddCallback (this.onDialogEnd);

		// The dialog's own dim is made fully transparent, and its root stops taking clicks and
		// raycasts, so only the Box child set up below stays interactive.
		GOMacros.SetColor (dialog.gameObject.transform.Find ("Dim").gameObject, 0, 0, 0, 0);
		dialog.gameObject.GetComponent<GenericButton> ().enabled = false;
		dialog.gameObject.GetComponent<UnityEngine.UI.Button> ().interactable = false;
		dialog.gameObject.GetComponent<UnityEngine.UI.Image> ().raycastTarget = false;

		dialog.gameObject.transform.Find ("Box").gameObject.GetComponent<UnityEngine.UI.Button> ().interactable = true;
		dialog.gameObject.transform.Find ("Box").gameObject.AddComponent<GenericButton> ();
	}


	public void ClosePopup()
	{
		LeanTween.scale (_image, new Vector3 (0, 0, 0), 0.15f).setOnComplete( () => {
			_cancelled = true;
			GameObject.Destroy (gameObject);
		});

		if (name == "0_Intro")
			AnalyticsManager.Instance.LogFTUEGeneric("End Ehdi Animation");
	}

	public void OnCancel()
	{
		ClosePopup ();
	}

	/// <summary>
	/// Turns the Button component on the Dim child on or off.
	/// </summary>
	public void SetCancelOut( bool enabled )
	{
		_dim.GetComponent<UnityEngine.UI.Button> ().enabled = enabled;
	}
}
