/*
 * Shows the level-selection panel for one map sector. PopUpLevels blocks sectors 2 and up unless a
 * purchase check passes. It then opens the panel, highlights the sector's map node, and marks each
 * level button's stars as earned or locked against the sector's last reached level. On a sector's
 * first opening it saves a "dialog done" flag and shows the sector's dialog. LoadLevel uses the
 * sector stored by the latest PopUpLevels call, so that call must come first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		_sagaMap = GameObject.Find("Map").GetComponent<SagaMapHandler>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void startSpinner () {
		_spinner = GameObject.Find("Canvas").transform.Find("Spinner").gameObject;
		_spinner.SetActive(true);
	}

	void endSpinner () {
		_spinner = GameObject.Find("Canvas").transform.Find("Spinner").gameObject;
		_spinner.SetActive(false);
	}

	public void PopUpLevels (int i) {
		// Sector numbers are 1-based. Sector 1 always opens, and any higher sector returns here
		// unless CheckPurchaseMap reports true.
		if (i >= 2) {
			if (!checkPurchasedReceipt())
			{
				return;
			}
		}

		_sector = i;
		gameObject.SetActive(true);

		_lastLevel = SagaMapManager.Instance.Sectors[i-1].lastLevel;

		if (_sagaMap == null) {
			_sagaMap = GameObject.Find("Map").GetComponent<SagaMapHandler>();
		}
		_sagaMap.SelectNode(i);

		// GetComponentsInChildren walks every descendant and includes "Levels" itself, so the
		// parent test below keeps only its direct children.
		Transform[] children = gameObject.transform.Find("Levels").gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in children) {
			if (child.parent == this.gameObject.transform.Find("Levels")) {
				LevelButtonHandler h = child.gameObject.GetComponent<LevelButtonHandler>();
				if (h != null) {
					h.Sector = _sector;
					// Drops the first five characters of the button's name and parses the rest.
					// For example, five letters followed by 12 yields level 12. A shorter name or
					// a non-numeric remainder throws.
					string levelStr = child.gameObject.name.Substring(5);
					int level = int.Parse(levelStr);

					// With _lastLevel at 3, levels 1 to 3 show their stars and level 4 onward
					// shows locked stars.
					if (level <= _lastLevel) {
						h.UpdateStars();
					}
					else {
						h.LockStars();
					}
				}
			}
		}

		// The entry is read into d, changed, and written back at i-1 so the list holds the new
		// flag. It is saved before the dialog is created, so the dialog is not shown on later
		// openings.
		if (!SagaMapManager.Instance.Sectors[i-1].didDialog) {
			SagaMapManager.SectorData d = SagaMapManager.Instance.Sectors[i-1];
			d.didDialog = true;
			SagaMapManager.Instance.Sectors[i-1] = d;
			SagaMapManager.Instance.SaveSectors();

			DialogBoxHandler db = DialogManager.Instance.CreateDialog(gameObject.transform.parent.gameObject, SagaMapManager.Instance.Sectors[i-1].dialogSpeaker, SagaMapManager.Instance.Sectors[i-1].dialogText);
			// The dialog's outer button and raycast are switched off, and only the inner "Box"
			// stays clickable through a new GenericButton.
			db.gameObject.GetComponent<GenericButton>().enabled = false;
			db.gameObject.GetComponent<Button>().interactable = false;
			db.gameObject.GetComponent<Image>().raycastTarget = false;

			db.gameObject.transform.Find("Box").gameObject.GetComponent<Button>().interactable = true;
			db.gameObject.transform.Find("Box").gameObject.AddComponent<GenericButton>();
		}
	}

	public void PopDown () {
		gameObject.SetActive(false);
	}

	public void LoadLevel (int i) {
		_level = i;

		GameManager.Instance.StartNewCampaignGame(_sector, _level);
	}

	bool checkPurchasedReceipt()
	{
		// purchasedStory and purchaseFailed are handed over as callbacks, and the returned bool
		// decides whether PopUpLevels goes on.
		return SagaMapManager.Instance.CheckPurchaseMap(purchasedStory, purchaseFailed);
	}

	void buyStory()
	{
		startSpinner();
	}

	void purchasedStory()
	{
		AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryPack, "Map", 0);
		IAPActions.BuyStory();
		endSpinner ();
	}

	void purchaseFailed()
	{
		endSpinner ();
	}

	SagaMapHandler _sagaMap = null;

	int _sector = 0;
	int _level = 0;
	int _lastLevel = 1;

	GameObject _spinner = null;
}
