/*
 * Keeps campaign progress for five sectors of eleven levels each, reading every stored field from
 * DataMaskManager under keys built from the sector and level numbers and writing them back under
 * the same keys. The singleton is built lazily: Instance constructs the manager and runs init,
 * which loads the stored values, forces sector 1 level 1 open, and attaches a dialog speaker path
 * and localized text to each sector and level. Callers change the in-memory SectorData and
 * LevelData objects and must call SaveSectors to persist them. ResetSectors and UnlockSectors
 * instead write storage directly and then rebuild the lists from it, while CheckPurchaseMap gates
 * access on the story purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
	
public class SagaMapManager {
	
	/// <summary>
	/// Null until Instance is first read, and null again after SelfDestruct.
	/// </summary>
	private static SagaMapManager _instance;
	
	/// <summary>
	/// Holds five sectors in order, so Sectors[i].index is i + 1. initSectors replaces the whole
	/// list, so references taken before ResetSectors or UnlockSectors point at the old objects.
	/// </summary>
	public List<SectorData> Sectors;
	
	/// <summary>
	/// A 1-based sector number read from LAST_SECTOR, with 1 as the default when nothing is stored.
	/// Nothing here checks its range before it is saved.
	/// </summary>
	public int LastSector;
	
	private string LAST_SECTOR = "LAST_SECTOR";
	
	/// <summary>
	/// Neither flag is read or set elsewhere in this file, and SaveSectors does not write them, so
	/// they start false on every new manager.
	/// </summary>
	public bool TriggerEpilogue = false;
	public bool TriggerPostCredits = false;
	
	/// <summary>
	/// _instance is assigned before init runs, so any read of Instance during init returns this
	/// same object instead of building a second one.
	/// </summary>
	public static SagaMapManager Instance { 
		get { 
			if(_instance == null) { 
				_instance = new SagaMapManager();
				_instance.init();
			} 
			return _instance; 
		} 
	} 
	
	/// <summary>
	/// The constructor does no loading, so a manager created with new has a null Sectors list until
	/// init is called.
	/// </summary>
	public SagaMapManager(){
		Trace.Log("NEW SAGA MANAGER");
	
	
	}
	/// <summary>
	/// After this, the next Instance read builds a fresh manager that reloads from storage.
	/// References already held still work but no longer point at the singleton.
	/// </summary>
	public void SelfDestruct(){
		_instance = null;
	}
	public void init(){
		initSectors();
	}
	
	/// <summary>
	/// One level's record. The index is 1-based. Only score, stars, unlocked and didDialog are
	/// loaded and saved; time and the dialog strings live only in memory.
	/// </summary>
	public class LevelData {
		public int index;
		public int stars;
		public int score;
		public float time;
		public bool unlocked;
		public bool didDialog;
		public string dialogSpeaker;
		public string dialogText;
		
		/// <summary>
		/// Keeps the best score only, and an equal score changes nothing. For example, with a score
		/// of 1200, setHighScore(900) leaves 1200 and setHighScore(1500) stores 1500.
		/// </summary>
		public void setHighScore(int s){
			if(s > score) score = s;
		}
		public void setSpeaker(string s){
			dialogSpeaker = s;
		}
		public void setText(string s){
			dialogText = s;
		}
	}
	
	/// <summary>
	/// One sector's record. Only unlocked, didDialog and lastLevel are persisted; the dialog and
	/// alien-unlock strings are set again by initLevelDialogs on every load.
	/// </summary>
	public class SectorData {
		public int index;
		public bool unlocked;
		public List<LevelData> levels;
		public int lastLevel;
		public bool didDialog;
		public string dialogSpeaker;
		public string dialogText;
		public string alienUnlockSpeaker;
		public string alienUnlockText;
		
		public void setSpeaker(string s){
			dialogSpeaker = s;
		}
		public void setText(string s){
			dialogText = s;
		}
		public void setSpeakerAlien(string s){
			alienUnlockSpeaker = s;
		}
		public void setTextAlien(string s){
			alienUnlockText = s;
		}
	}

	/// <summary>
	/// Rebuilds every SectorData and LevelData from storage. When a key is missing, the defaults
	/// are unlocked false, no dialog, score 0, stars 0 and lastLevel 1.
	/// </summary>
	private void initSectors(){
		LastSector = DataMaskManager.GetDecryptedInt(LAST_SECTOR, 1);
		
		Sectors = new List<SectorData>();
		for(int i=0;i<5;i++){
			SectorData sData = new SectorData();
			sData.index = (i+1);
			// Booleans are stored as the ints 1 and 0, so any stored value other than 1 reads as
			// false.
			sData.unlocked = DataMaskManager.GetDecryptedInt(sectorKey(sData.index, "UNLOCKED"), 0) == 1;
			sData.didDialog = DataMaskManager.GetDecryptedInt(sectorKey(sData.index, "DIALOG"), 0) == 1;

			sData.levels = new List<LevelData>();
			// The level count of 11 is repeated in SaveSectors, ResetSectors, UnlockSectors and as
			// the divisor in SectorAverageStars, so these must change together.
			for(int j=0;j<11;j++){
				LevelData lData = new LevelData();
				lData.index = (j+1);
				lData.score = DataMaskManager.GetDecryptedInt(levelKey(sData.index, lData.index, "SCORE"), 0);
				lData.stars = DataMaskManager.GetDecryptedInt(levelKey(sData.index, lData.index, "STARS"), 0);
				lData.unlocked = DataMaskManager.GetDecryptedInt(levelKey(sData.index, lData.index, "UNLOCKED"), 0) == 1;
				lData.didDialog = DataMaskManager.GetDecryptedInt(levelKey(sData.index, lData.index, "DIALOG"), 0) == 1;
				sData.levels.Add(lData);
			}
			// Defaults to 1, the same value ResetSectors writes.
			sData.lastLevel = DataMaskManager.GetDecryptedInt(sectorKey(sData.index, "LASTLEVEL"), 1);
			
			Sectors.Add(sData);
		}
		
		// The first sector and its first level are opened in memory whatever storage holds, so a
		// fresh install or a reset always has a playable entry point. Storage keeps 0 for these
		// until SaveSectors runs.
		var sector = Sectors[0];
		sector.unlocked = true;
		var level = sector.levels[0];
		level.unlocked = true;
		Sectors[0] = sector;
		Sectors[0].levels[0] = level;
		
		// Must run after the lists are filled, because it indexes all five sectors and all eleven
		// levels directly.
		initLevelDialogs();
	}
	
	/// <summary>
	/// For example, sectorKey(2, "UNLOCKED") gives "SECTOR_2_UNLOCKED". The same format is used for
	/// loading, saving, resetting and unlocking, so changing it orphans existing saves.
	/// </summary>
	private string sectorKey(int s, string field){
		return "SECTOR_"+s+"_"+field;
	}
	
	/// <summary>
	/// For example, levelKey(3, 7, "STARS") gives "LEVEL_3_7_STARS".
	/// </summary>
	private string levelKey(int s, int i, string field){
		return "LEVEL_"+s+"_"+i+"_"+field;
	}
	
	/// <summary>
	/// Writes LastSector and every persisted sector and level field from memory. It expects Sectors
	/// to hold five sectors of eleven levels each, or the list indexing throws.
	/// </summary>
	public void SaveSectors(){
		DataMaskManager.SetEncryptedInt(LAST_SECTOR, LastSector);
		for(int i=0;i<5;i++){
			SectorData sData = Sectors[i];
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "UNLOCKED"), sData.unlocked ? 1 : 0);
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "LASTLEVEL"), sData.lastLevel);
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "DIALOG"), sData.didDialog ? 1 : 0);
			for(int j=0;j<11;j++){
				LevelData lData = sData.levels[j];
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "SCORE"), lData.score);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "STARS"), lData.stars);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "UNLOCKED"), lData.unlocked ? 1 : 0);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "DIALOG"), lData.didDialog ? 1 : 0);
			}
		}
	}
	/// <summary>
	/// Writes the same defaults initSectors falls back to and then reloads, so any unsaved
	/// in-memory changes are discarded. Sector 1 level 1 comes back open only in memory.
	/// </summary>
	public void ResetSectors(){
		DataMaskManager.SetEncryptedInt(LAST_SECTOR, (1));
		for(int i=0;i<5;i++){
			SectorData sData = Sectors[i];
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "UNLOCKED"), 0);
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "LASTLEVEL"), 1);
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "DIALOG"), 0);
			for(int j=0;j<11;j++){
				LevelData lData = sData.levels[j];
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "SCORE"), 0);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "STARS"), 0);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "UNLOCKED"), 0);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "DIALOG"), 0);
			}
		}
		// Reloading creates new lists, so callers must fetch Sectors again after this call.
		initSectors();
	}
	
	/// <summary>
	/// Opens every sector and level, with LastSector set to 5 and each lastLevel set to 11. It also
	/// zeroes all scores, stars and dialog flags, then reloads from storage.
	/// </summary>
	public void UnlockSectors(){
		DataMaskManager.SetEncryptedInt(LAST_SECTOR, (5));
		for(int i=0;i<5;i++){
			SectorData sData = Sectors[i];
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "UNLOCKED"), 1);
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "LASTLEVEL"), 11);
			DataMaskManager.SetEncryptedInt(sectorKey(sData.index, "DIALOG"), 0);
			for(int j=0;j<11;j++){
				LevelData lData = sData.levels[j];
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "SCORE"), 0);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "STARS"), 0);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "UNLOCKED"), 1);
				DataMaskManager.SetEncryptedInt(levelKey(sData.index, lData.index, "DIALOG"), 0);
			}
		}
		initSectors();
	}
	/// <summary>
	/// i is the 0-based list position, not SectorData.index. Stars are summed over all eleven
	/// levels, divided by 11 and floored. For example, ten levels with 3 stars and one with 2 sum
	/// to 32, and 32 / 11 = 2.9 gives 2.
	/// </summary>
	public int SectorAverageStars(int i){
		float avgStars = 0;
		SectorData sData = Sectors[i];
		for(int j=0;j<11;j++){
			LevelData lData = sData.levels[j];
			avgStars += lData.stars;
		}
		return Mathf.FloorToInt(avgStars / 11);
	}
	
	/// <summary>
	/// Returns at once whether the story is already owned. When it is not, the method shows a
	/// confirm popup and returns false, and buySuccess or buyFail is invoked later by the popup or
	/// the IAP flow. A false result therefore means the outcome is not yet known, not that the
	/// purchase failed.
	/// </summary>
	public bool CheckPurchaseMap(System.Action buySuccess, System.Action buyFail){
		var purchased = SaveManager.Instance.GetStoryPurchased();
		if(!purchased){
			// Wrapped in a closure so the IAP request for the product id starts only when the
			// player confirms in the popup.
			System.Action purchaseCallback = () => {
				IAPManager.Instance.OnPurchaseClicked("package_story_full", buySuccess, buyFail);
			};
			// The popup is loaded through AssetManager and parented under the CanvasTransition
			// object. Passing false to SetParent keeps the prefab's local layout instead of its
			// world position. If no CanvasTransition object exists, GameObject.Find returns null
			// and the transform access throws.
			GameObject popupPurchase = (GameObject) GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
			popupPurchase.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			Vector2 size = popupPurchase.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
			// The popup's child "Image" is resized to a fixed 870 by 420 so the purchase text
			// fits.
			size.x = 870;
			size.y = 420;				
			popupPurchase.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = size;
			popupPurchase.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_storybuy_title"), LocalizableText.getLocalTextAt("confirm_storybuy_mes"));
			// Confirming runs purchaseCallback, and cancelling calls buyFail directly without
			// touching IAP.
			popupPurchase.GetComponent<PopupConfirmHandler>().SetCallBacks(purchaseCallback, buyFail);
		}
		return purchased;
	}
	
	/// <summary>
	/// Speaker values are resource paths under UI/Dialog. Texts come from the keys sectorN_intro,
	/// sectorN_levelM and sectorN_alien in the current language. It runs on every initSectors, and
	/// calling it again re-reads the localized strings into the existing objects.
	/// </summary>
	public void initLevelDialogs(){
		// sector 1
		Sectors[0].setSpeaker("UI/Dialog/alienguy_ex1");
		Sectors[0].setText(LocalizableText.getLocalTextAt("sector1_intro"));
		Sectors[0].levels[0].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[0].levels[0].setText(LocalizableText.getLocalTextAt("sector1_level1"));
		Sectors[0].levels[1].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[0].levels[1].setText(LocalizableText.getLocalTextAt("sector1_level2"));
		Sectors[0].levels[2].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[0].levels[2].setText(LocalizableText.getLocalTextAt("sector1_level3"));
		Sectors[0].levels[3].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[0].levels[3].setText(LocalizableText.getLocalTextAt("sector1_level4"));
		Sectors[0].levels[4].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[0].levels[4].setText(LocalizableText.getLocalTextAt("sector1_level5"));
		Sectors[0].levels[5].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[0].levels[5].setText(LocalizableText.getLocalTextAt("sector1_level6"));
		Sectors[0].levels[6].setSpeaker("UI/Dialog/Prison-Drone"); 
		Sectors[0].levels[6].setText(LocalizableText.getLocalTextAt("sector1_level7"));
		Sectors[0].levels[7].setSpeaker("UI/Dialog/Prison-Drone"); 
		Sectors[0].levels[7].setText(LocalizableText.getLocalTextAt("sector1_level8"));
		Sectors[0].levels[8].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[0].levels[8].setText(LocalizableText.getLocalTextAt("sector1_level9"));
		Sectors[0].levels[9].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[0].levels[9].setText(LocalizableText.getLocalTextAt("sector1_level10"));
		Sectors[0].levels[10].setSpeaker("UI/Dialog/Prison-Drone"); 
		Sectors[0].levels[10].setText(LocalizableText.getLocalTextAt("sector1_level11"));
		// Each sector also gets a separate speaker and text for its alien-unlock dialog, kept
		// apart from the intro dialog set above.
		Sectors[0].setSpeakerAlien("UI/Dialog/alienguy_ex1");
		Sectors[0].setTextAlien(LocalizableText.getLocalTextAt("sector1_alien"));

		// sector 2
		Sectors[1].setSpeaker("UI/Dialog/alienguy_ex1");
		Sectors[1].setText(LocalizableText.getLocalTextAt("sector2_intro"));
		Sectors[1].levels[0].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[1].levels[0].setText(LocalizableText.getLocalTextAt("sector2_level1"));
		Sectors[1].levels[1].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[1].levels[1].setText(LocalizableText.getLocalTextAt("sector2_level2"));
		Sectors[1].levels[2].setSpeaker("UI/Dialog/Scientist-1"); 
		Sectors[1].levels[2].setText(LocalizableText.getLocalTextAt("sector2_level3"));
		Sectors[1].levels[3].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[1].levels[3].setText(LocalizableText.getLocalTextAt("sector2_level4"));
		Sectors[1].levels[4].setSpeaker("UI/Dialog/Scientist-2"); 
		Sectors[1].levels[4].setText(LocalizableText.getLocalTextAt("sector2_level5"));
		Sectors[1].levels[5].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[1].levels[5].setText(LocalizableText.getLocalTextAt("sector2_level6"));
		Sectors[1].levels[6].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[1].levels[6].setText(LocalizableText.getLocalTextAt("sector2_level7"));
		Sectors[1].levels[7].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[1].levels[7].setText(LocalizableText.getLocalTextAt("sector2_level8"));
		Sectors[1].levels[8].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[1].levels[8].setText(LocalizableText.getLocalTextAt("sector2_level9"));
		Sectors[1].levels[9].setSpeaker("UI/Dialog/Alien-Seeker"); 
		Sectors[1].levels[9].setText(LocalizableText.getLocalTextAt("sector2_level10"));
		Sectors[1].levels[10].setSpeaker("UI/Dialog/Alien-Seeker"); 
		Sectors[1].levels[10].setText(LocalizableText.getLocalTextAt("sector2_level11"));
		Sectors[1].setSpeakerAlien("UI/Dialog/alienguy_ex1");
		Sectors[1].setTextAlien(LocalizableText.getLocalTextAt("sector2_alien"));
		
		// sector 3
		Sectors[2].setSpeaker("UI/Dialog/alienguy_ex1");
		Sectors[2].setText(LocalizableText.getLocalTextAt("sector3_intro"));
		Sectors[2].levels[0].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[2].levels[0].setText(LocalizableText.getLocalTextAt("sector3_level1"));
		Sectors[2].levels[1].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[2].levels[1].setText(LocalizableText.getLocalTextAt("sector3_level2"));
		Sectors[2].levels[2].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[2].levels[2].setText(LocalizableText.getLocalTextAt("sector3_level3"));
		Sectors[2].levels[3].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[2].levels[3].setText(LocalizableText.getLocalTextAt("sector3_level4"));
		Sectors[2].levels[4].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[2].levels[4].setText(LocalizableText.getLocalTextAt("sector3_level5"));
		Sectors[2].levels[5].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[2].levels[5].setText(LocalizableText.getLocalTextAt("sector3_level6"));
		Sectors[2].levels[6].setSpeaker("UI/Dialog/Mech"); 
		Sectors[2].levels[6].setText(LocalizableText.getLocalTextAt("sector3_level7"));
		Sectors[2].levels[7].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[2].levels[7].setText(LocalizableText.getLocalTextAt("sector3_level8"));
		Sectors[2].levels[8].setSpeaker("UI/Dialog/Assault-Walker"); 
		Sectors[2].levels[8].setText(LocalizableText.getLocalTextAt("sector3_level9"));
		Sectors[2].levels[9].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[2].levels[9].setText(LocalizableText.getLocalTextAt("sector3_level10"));
		Sectors[2].levels[10].setSpeaker("UI/Dialog/Assault-Walker"); 
		Sectors[2].levels[10].setText(LocalizableText.getLocalTextAt("sector3_level11"));
		Sectors[2].setSpeakerAlien("UI/Dialog/alienguy_ex1");
		Sectors[2].setTextAlien(LocalizableText.getLocalTextAt("sector3_alien"));

		// sector 4
		Sectors[3].setSpeaker("UI/Dialog/alienguy_ex1");
		Sectors[3].setText(LocalizableText.getLocalTextAt("sector4_intro"));
		Sectors[3].levels[0].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[3].levels[0].setText(LocalizableText.getLocalTextAt("sector4_level1"));
		Sectors[3].levels[1].setSpeaker("UI/Dialog/Scientist-2"); 
		Sectors[3].levels[1].setText(LocalizableText.getLocalTextAt("sector4_level2"));
		Sectors[3].levels[2].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[3].levels[2].setText(LocalizableText.getLocalTextAt("sector4_level3"));
		Sectors[3].levels[3].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[3].levels[3].setText(LocalizableText.getLocalTextAt("sector4_level4"));
		Sectors[3].levels[4].setSpeaker("UI/Dialog/Scientist-1"); 
		Sectors[3].levels[4].setText(LocalizableText.getLocalTextAt("sector4_level5"));
		Sectors[3].levels[5].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[3].levels[5].setText(LocalizableText.getLocalTextAt("sector4_level6"));
		Sectors[3].levels[6].setSpeaker("UI/Dialog/Scientist-2"); 
		Sectors[3].levels[6].setText(LocalizableText.getLocalTextAt("sector4_level7"));
		Sectors[3].levels[7].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[3].levels[7].setText(LocalizableText.getLocalTextAt("sector4_level8"));
		Sectors[3].levels[8].setSpeaker("UI/Dialog/Gunship"); 
		Sectors[3].levels[8].setText(LocalizableText.getLocalTextAt("sector4_level9"));
		Sectors[3].levels[9].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[3].levels[9].setText(LocalizableText.getLocalTextAt("sector4_level10"));
		Sectors[3].levels[10].setSpeaker("UI/Dialog/Gunship"); 
		Sectors[3].levels[10].setText(LocalizableText.getLocalTextAt("sector4_level11"));
		Sectors[3].setSpeakerAlien("UI/Dialog/alienguy_ex1");
		Sectors[3].setTextAlien(LocalizableText.getLocalTextAt("sector4_alien"));
		
		// sector 5
		Sectors[4].setSpeaker("UI/Dialog/alienguy_ex1");
		Sectors[4].setText(LocalizableText.getLocalTextAt("sector5_intro"));
		Sectors[4].levels[0].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[4].levels[0].setText(LocalizableText.getLocalTextAt("sector5_level1"));
		Sectors[4].levels[1].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[4].levels[1].setText(LocalizableText.getLocalTextAt("sector5_level2"));
		Sectors[4].levels[2].setSpeaker("UI/Dialog/Scientist-1"); 
		Sectors[4].levels[2].setText(LocalizableText.getLocalTextAt("sector5_level3"));
		Sectors[4].levels[3].setSpeaker("UI/Dialog/Soldier"); 
		Sectors[4].levels[3].setText(LocalizableText.getLocalTextAt("sector5_level4"));
		Sectors[4].levels[4].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[4].levels[4].setText(LocalizableText.getLocalTextAt("sector5_level5"));
		Sectors[4].levels[5].setSpeaker("UI/Dialog/Mech"); 
		Sectors[4].levels[5].setText(LocalizableText.getLocalTextAt("sector5_level6"));
		Sectors[4].levels[6].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[4].levels[6].setText(LocalizableText.getLocalTextAt("sector5_level7"));
		Sectors[4].levels[7].setSpeaker("UI/Dialog/Scientist-1"); 
		Sectors[4].levels[7].setText(LocalizableText.getLocalTextAt("sector5_level8"));
		Sectors[4].levels[8].setSpeaker("UI/Dialog/alienguy_ex1"); 
		Sectors[4].levels[8].setText(LocalizableText.getLocalTextAt("sector5_level9"));
		Sectors[4].levels[9].setSpeaker("UI/Dialog/Xeno-M"); 
		Sectors[4].levels[9].setText(LocalizableText.getLocalTextAt("sector5_level10"));
		Sectors[4].levels[10].setSpeaker("UI/Dialog/Xeno-F"); 
		Sectors[4].levels[10].setText(LocalizableText.getLocalTextAt("sector5_level11"));
		Sectors[4].setSpeakerAlien("UI/Dialog/alienguy_ex1");
		Sectors[4].setTextAlien(LocalizableText.getLocalTextAt("sector5_alien"));
	}
}
