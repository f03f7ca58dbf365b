/*
 * Builds a scrolling title backdrop from three rooms and three backgrounds found under
 * "GameStage". Each room gets a 16x8 RoomBehaviour with destructibles and lights. In web demo mode
 * the save data is reset to a fixed start. Start then logs an analytics event and loads MainMenu
 * at once. Update scrolls everything left at 5 units per second and wraps only the rooms.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TitleLooper : MonoBehaviour
{
	private GameObject _looper;
	private List<GameObject> _rooms;
	private List<GameObject> _backgrounds;

	private void Start()
	{
		_rooms = new List<GameObject>();
		_rooms.Add(GameObject.Find("GameStage").transform.Find("Room1").gameObject);
		_rooms.Add(GameObject.Find("GameStage").transform.Find("Room2").gameObject);
		_rooms.Add(GameObject.Find("GameStage").transform.Find("Room3").gameObject);

		_backgrounds = new List<GameObject>();
		_backgrounds.Add(GameObject.Find("GameStage").transform.Find("4").gameObject);
		_backgrounds.Add(GameObject.Find("GameStage").transform.Find("5").gameObject);
		_backgrounds.Add(GameObject.Find("GameStage").transform.Find("6").gameObject);

		for(int i = 0; i < _rooms.Count; i++)
		{
			// The rooms are spaced 19 units apart, at x = -6, 13 and 32.
			_rooms[i].transform.localPosition = new Vector3(-6 + 19 * i, 0, 0);
			_rooms[i].AddComponent<RoomBehaviour>().Size = new Vector2(16, 8);
			_rooms[i].GetComponent<RoomBehaviour>().MakeDestructibles(true);
			_rooms[i].GetComponent<RoomBehaviour>().MakeLights();
		}

		// Demo mode lowers the coins by 999999, then adds 2000. It also resets upgrade slots 0–6
		// for units 0–11 and unlocks all twelve units.
		if (SaveManager.WebDemoMode)
		{
			SaveManager.Instance.AddCoins(-999999);
			SaveManager.Instance.AddCoins(2000);
			SaveManager.Instance.ResetUpgrades();

			for(int i = 0; i < 12; i++)
			{
				SaveManager.Instance.ResetUpgradeForUnit(i, 0);
				SaveManager.Instance.ResetUpgradeForUnit(i, 1);
				SaveManager.Instance.ResetUpgradeForUnit(i, 2);
				SaveManager.Instance.ResetUpgradeForUnit(i, 3);
				SaveManager.Instance.ResetUpgradeForUnit(i, 4);
				SaveManager.Instance.ResetUpgradeForUnit(i, 5);
				SaveManager.Instance.ResetUpgradeForUnit(i, 6);
				SaveManager.Instance.SetUnitUnlocked(i, true);
			}
		}

		AnalyticsManager.Instance.LogFTUEGeneric("First Screen");

		screenCheck();
	}

	private void screenCheck()
	{
		// MainMenu loads unconditionally, so the scene changes right after Start.
		SceneManager.LoadScene("MainMenu");
	}

	private void Update()
	{
		foreach(GameObject room in _rooms)
		{
			Vector3 v = room.transform.localPosition;
			v.x -= 5f * Time.deltaTime;

			// A room reaching -25 jumps to 32. The jump of 57 equals 3 × 19, which keeps the
			// spacing between rooms.
			if (v.x <= -25f)
			{
				v.x = 32f;
			}


			room.transform.localPosition = v;
		}

		// Backgrounds are never wrapped, so they keep drifting left.
		foreach(GameObject back in _backgrounds)
		{
			Vector3 v = back.transform.localPosition;
			v.x -= 5f * Time.deltaTime;
			back.transform.localPosition = v;
		}
	}
}
