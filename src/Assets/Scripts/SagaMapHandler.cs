/*
 * Sets up the saga map screen. Start reads the last reached sector and queues afterStart for the
 * end of the first frame. It also shows the intro movie if sector 1's dialog has not run, and the
 * ending movie when TriggerEpilogue is set. afterStart selects the current node and styles every
 * node: visited, locked, or not yet available. UnlockMap and ResetMap change all sectors, save,
 * and reload the map scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SagaMapHandler : MonoBehaviour {

	void Awake () {
	}

	// Use this for initialization
	void Start () {
		_lastSector = SagaMapManager.Instance.LastSector;

		StartCoroutine(afterStart());


		if (!SagaMapManager.Instance.Sectors[0].didDialog) {
			GameObject sectorIntro = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/0_Intro"));
			sectorIntro.transform.SetParent(GameObject.Find("Canvas").transform);
			GOMacros.SetScale(sectorIntro, 1f, 1f, 1f);
		}

		if(SagaMapManager.Instance.TriggerEpilogue)
		{
			GameObject sectorIntro = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/6_End"));
			sectorIntro.transform.SetParent(GameObject.Find("Canvas").transform);
			GOMacros.SetScale(sectorIntro, 1f, 1f, 1f);
		}
	}

	IEnumerator afterStart ()
	{
		// Waiting until the end of the frame lets other Start methods run first, including
		// MapNodeHandler.Start, which loads the dot sprites used below.
		yield return new WaitForEndOfFrame();

		SelectNode(_lastSector);

		for (int i = 0; i < MapNodes.Count; i++) {
			// Node index i stands for sector i+1. With _lastSector at 3, nodes 0 and 1 count as
			// visited and node 2 onward as locked.
			if (i < _lastSector) {
				MapNodes[i].GetComponent<MapNodeHandler>().VisitedDots();
				MapNodes[i].transform.Find("Stars").gameObject.SetActive(true);

				// All three stars are reset to empty before the first SectorAverageStars(i) of
				// them are filled. An average of 2 fills stars "1" and "2".
				MapNodes[i].transform.Find("Stars").Find("1").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_empty");
				MapNodes[i].transform.Find("Stars").Find("2").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_empty");
				MapNodes[i].transform.Find("Stars").Find("3").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_empty"); 

				for (int j = 0; j < SagaMapManager.Instance.SectorAverageStars(i); j++) {
					string starStr = (j+1).ToString();
					MapNodes[i].transform.Find("Stars").Find(starStr).gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_full");
				}

				MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = Color.white;
				MapNodes[i].GetComponent<Button>().interactable = true;
			}
			else {
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
				MapNodes[i].transform.Find("Stars").gameObject.SetActive(false);

				MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = new Color(0.33f, 0.33f, 0.33f);
				MapNodes[i].GetComponent<Button>().interactable = false;
			}

			//FUTURE NODE
			if (!SaveManager.SectorAvailable(i+1)) {
				MapNodes[i].GetComponent<GenericButton>().RemoveTriggers();
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
				MapNodes[i].transform.Find("Stars").gameObject.SetActive(false);

				MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = new Color(0.05f, 0.05f, 0.05f);
				MapNodes[i].GetComponent<Button>().interactable = false;
			}

			//NEXT NODE GLOW
			if (i == _lastSector-1) {
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
			}

			if (i == _lastSector-2) {
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
				MapNodes[i].GetComponent<MapNodeHandler>().AnimateDots();
			}

		}
	}
	
	// Update is called once per frame
	void Update () {		
	}
	
	public void SelectNode (int i) {
		// i is 1-based: node i-1 gets Ring and Glow, every other node loses them, and an i outside
		// the list clears all nodes.
		for (int j = 0; j < MapNodes.Count; j++) {
			if (j == i-1) {
				MapNodes[j].transform.Find("Ring").gameObject.SetActive(true);
				MapNodes[j].transform.Find("Glow").gameObject.SetActive(true);
			}
			else {
				MapNodes[j].transform.Find("Ring").gameObject.SetActive(false);
				MapNodes[j].transform.Find("Glow").gameObject.SetActive(false);
			}
		}
	}

	public void UnlockMap()
	{
		SagaMapManager.Instance.UnlockSectors();
		SagaMapManager.Instance.SaveSectors();
		SceneManager.LoadScene("MapScreen");
	}

	public void ResetMap()
	{
		SagaMapManager.Instance.ResetSectors();
		SagaMapManager.Instance.SaveSectors();
		SceneManager.LoadScene("MapScreen");
	}

	public List<GameObject> MapNodes = new List<GameObject>();
	int _lastSector = 1;
}
