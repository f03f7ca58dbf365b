/*
 * Fills a scroll list's Content object with one slot per non-hidden achievement, built from the
 * AchievementSlot prefab and filled in by AchievementManager.UpdatePrefab. SortingType picks the
 * order. ORDERED keeps the order of the dictionary copy and shows every non-hidden entry. PROGRESS
 * orders by progress fraction, and RANDOM shuffles and drops completed entries; both of those show
 * at most three. After a short delay the ScrollFilmLayer on the same object is asked to draw the
 * items.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementLoader : MonoBehaviour {
	private enum SortType {ORDERED, PROGRESS, RANDOM};
	/// <summary>
	/// Stored as an int so it can be set in the Inspector; 0, 1 and 2 match ORDERED, PROGRESS and
	/// RANDOM.
	/// </summary>
	public int SortingType = (int)SortType.ORDERED;
	
	private GameObject _content;
	
	// Use this for initialization
	void Start () {
		_content = gameObject.transform.Find("Viewport").Find("Content").gameObject;
		
		drawAchievements();
	}
	
	private void drawAchievements() {
		Object prefab = AssetManager.Instance.Load("UI/AchievementSlot");
		
		// Copies the manager's dictionary so the sorts below, which clear and refill it, leave the
		// manager's own dictionary as it was.
		var list = new Dictionary<string, AchievementManager.AchievementData>(AchievementManager.Instance.GetAchievements());
		if(SortingType == (int)SortType.PROGRESS) {
			sortByProgress(ref list);
		}
		if(SortingType == (int)SortType.RANDOM) {
			sortByRandom(ref list);
		}
		
		int _achIncr = 0;
		foreach(KeyValuePair<string, AchievementManager.AchievementData> pair in list) { 
			if(!pair.Value.hidden) {
				GameObject temp = (GameObject)Instantiate(prefab);
				temp.transform.SetParent(_content.transform);
				GOMacros.SetScale(temp, 1, 1, 1);
				AchievementManager.Instance.UpdatePrefab(temp, pair.Value.id);
				// Counts only shown slots; with PROGRESS or RANDOM the loop stops after the third,
				// so a list of ten visible achievements yields three slots.
				if(++_achIncr == 3 && SortingType != (int)SortType.ORDERED) {
					break;
				}
			}
		}
		
		// Waits 0.016 s, about one frame at 60 fps, before ScrollFilmLayer lays out the new slots.
		LeanTween.delayedCall(0.016f, delegate() { gameObject.GetComponent<ScrollFilmLayer>().DrawItems(); });
	}
	
	/// <summary>
	/// Adjacent-swap sort on progress / nearestTier(), highest ratio first: each pass walks the
	/// next element toward the front, so ratios 0.2, 0.9, 0.5 end as 0.9, 0.5, 0.2. The dictionary
	/// is then cleared and refilled in that order.
	/// </summary>
	void sortByProgress(ref Dictionary<string, AchievementManager.AchievementData> original) {
		List<AchievementManager.AchievementData> achList = new List<AchievementManager.AchievementData>(original.Values);
		for(int i = 0; i < achList.Count - 1; i++) {
			for(int j = i + 1; j > 0; j--) {
				float perc0 = (float)achList[j-1].progress / (float)achList[j-1].nearestTier();
				float perc1 = (float)achList[j].progress / (float)achList[j].nearestTier();
				if(perc0 < perc1) {
					var temp = achList[j-1];
					achList[j-1] = achList[j];
					achList[j] = temp;
				}
			}
		}
		original.Clear();
		foreach(var item in achList) {
			original.Add(item.id, item);
		}
	}
	
	/// <summary>
	/// Swaps each adjacent pair on a coin flip, in the same loop shape as sortByProgress, then
	/// refills the dictionary, leaving out any achievement whose progress has reached its nearest
	/// tier.
	/// </summary>
	void sortByRandom(ref Dictionary<string, AchievementManager.AchievementData> original) {
		List<AchievementManager.AchievementData> achList = new List<AchievementManager.AchievementData>(original.Values);
		for(int i = 0; i < achList.Count - 1; i++) {
			for(int j = i + 1; j > 0; j--) {
				if((Random.Range(0f,1f) < 0.5f)) {
					var temp = achList[j-1];
					achList[j-1] = achList[j];
					achList[j] = temp;
				}
			}
		}
		original.Clear();
		foreach(var item in achList) {
			if(item.progress >= item.nearestTier()) continue;
			original.Add(item.id, item);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
