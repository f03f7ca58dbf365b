/*
 * Builds a level as a chain of rooms, each attached to the previous one. Boss levels get a
 * scripted boss room two slots before the end. After the chain is built, every room gets its
 * walls, then each room is named and decorated in order. Entrance, exit, optional rescue and extra
 * enemies are placed last. RoomBehaviour can raise RegenFlag while a room is created; Generate
 * then drops up to three of the newest rooms and builds them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class RoomManager : MonoBehaviour {
	public float EnemyBias = 1.0f;

	public List<EnemySpawn> EnemyList = new List<EnemySpawn>();
	public int SpawnMin = 1;
	public int SpawnMax = 1;
	public float SensorBias = .15f;
	public float ReactorBias = .15f;

	public int WidthMin = 20;
	public int WidthMax = 28;

	public int HeightMin = 8;
	public int HeightMax = 8;

	public int RoomsMin = 6;
	public int RoomsMax = 12;

	public int EnemiesMin = 3;
	public int EnemiesMax = 3;

	public float ObstacleBias = .2f;
	public float HorizontalRoomBias = .5f;
	public int EnemiesCurrent;

	public float RescueBias = 1.0f;
	public bool RegenFlag = false;

	public string TileAtlas = "";

	private void Awake () {
		RoomList = new List<GameObject> ();
		EnemyList = new List<EnemySpawn> ();
	}
	public void Generate (GameObject mainParent = null) {
		// In endless mode every eighth level is a boss level, for example levels 8 and 16. The
		// other modes below can force it on, and web demo mode forces it off.
		bool boss = GameManager.Instance.CurrentLevel % 8 == 0;
		int level = GameManager.Instance.CurrentLevel;

		EnemiesCurrent = 0;
		if (GameManager.Instance.Mode == GameMode.ENDLESS) {
			if (boss) {
				
				EnemyBias = .0f;
				ReactorBias = .0f;

				HorizontalRoomBias = 1.0f;

				RoomsMin = 8;
				RoomsMax = 9;
				SensorBias = .0f;
				EnemiesMin = 0;
				EnemiesMax = 0;
			}
		} else if (GameManager.Instance.Mode == GameMode.BOSSRUSH) {
			boss = true;
		} else if (GameManager.Instance.IsCampaignBoss ()) {
			boss = true;
		}

		if (SaveManager.WebDemoMode) {
			boss = false;
		}

		RegenFlag = false;

		if (EnemyList.Count == 0) {
			EnemyList.Add (new EnemySpawn (.33f, "Enemies/Scout"));
			EnemyList.Add (new EnemySpawn (.33f, "Enemies/Soldier"));
			EnemyList.Add (new EnemySpawn (.4f, "Enemies/Tank"));
		}
		RoomBehaviour last_room = null;
		int i = 0;
		// Unity's integer Range excludes its maximum, so the defaults 6 and 12 give a chain of 6
		// to 11 rooms.
		int max = UnityEngine.Random.Range (RoomsMin, RoomsMax);

		float bossBias = GameManager.Instance.NextBossEnemy ();
		do {
			GameObject room = makeRoomObject ();
			
			// About a third of rooms from index 2 up to max - 3 are swapped for one of the prefab
			// trap platforms 1 to 7. This keeps trap rooms away from both ends of the chain.
			if (UnityEngine.Random.Range (0.0f, 1.0f) < .33f && i > 1 && i < max - 2) {
				GameObject.DestroyImmediate (room);
				room = null;
				room = GameObject.Instantiate (AssetManager.Instance.Load ("PregenRooms/Traps/Platform" + UnityEngine.Random.Range (1, 8))) as GameObject;
				room.GetComponent<RoomBehaviour> ().TrapRoom = true;
			}

			// If the room before the boss does not exit left or right, max grows by one. The check
			// below then fails on this pass, so the boss room is placed one step later, after a
			// room built with HorizontalRoomBias at 1.
			if (i == max - 2 && boss ) {
				bool horiz = last_room.ExitLoc == RoomBehaviour.WallLoc.LEFT || last_room.ExitLoc == RoomBehaviour.WallLoc.RIGHT;
				if (!horiz) {
					HorizontalRoomBias = 1.0f;
					max++;
				}

			}
			if (i == max - 2 && boss) {
				GameObject.DestroyImmediate (room);
				room = null;
				// A roll in [0,1] picks the boss in steps of 0.2. Campaign bosses use 0.2 × sector
				// instead, so sector 1 gives 0.2 (Drone) and sector 2 gives 0.4 (Hunter). Level 8
				// always gets the Drone.
				float bossChance = UnityEngine.Random.Range (0.0f, 1.0f);
				if(GameManager.Instance.Mode == GameMode.BOSSRUSH) {
					bossChance = bossBias;
				}
				if(GameManager.Instance.IsCampaignBoss()) {
					bossChance = .2f * GameManager.Instance.CurrentSector;
				}
				if (bossChance <= .2f || level == 8) {
					room = GameObject.Instantiate (AssetManager.Instance.Load ("PregenRooms/DroneBossEndless")) as GameObject;
				} else if (bossChance <= .4f) {
					room = GameObject.Instantiate (AssetManager.Instance.Load ("PregenRooms/HunterBossEndless")) as GameObject;
				} else if (bossChance <= .6f) {
					room = GameObject.Instantiate (AssetManager.Instance.Load ("PregenRooms/MechBossEndless")) as GameObject;
				} else if (bossChance <= .8f) {
					room = GameObject.Instantiate (AssetManager.Instance.Load ("PregenRooms/GunshipBossEndless")) as GameObject;
				} else {
					room = GameObject.Instantiate (AssetManager.Instance.Load ("PregenRooms/XenoBossEndless")) as GameObject;
				}

			}
			RoomBehaviour rb = room.GetComponent<RoomBehaviour> ();
			rb.Manager = this;
			if (mainParent != null) {
				room.transform.SetParent (mainParent.transform);
			}

			// Only the first room is placed at the origin without a predecessor. Every later room
			// is sized at width 20 to 27 and height 8, because HeightMin equals HeightMax.
			if (last_room != null) {
				if (i == max - 1) {
					rb.IsLast = true;
				}
				if (rb.Pregenerated) {
					rb.createPregenerated (last_room);
				} else {
					rb.create (last_room, new Vector2 (UnityEngine.Random.Range (WidthMin, WidthMax), UnityEngine.Random.Range (HeightMin, HeightMax)));
				}
			} else {
				rb.IsFirst = true;
				rb.create (new Vector2 (0, 0), new Vector2 (UnityEngine.Random.Range (WidthMin, WidthMax), UnityEngine.Random.Range (HeightMin, HeightMax)));
			}

			RoomList.Add (room);

			last_room = rb;
			i++;
			// Rollback removes up to three newest rooms but never index 0, rewinds i by the same
			// count and takes their enemies out of EnemiesCurrent. For example, with 5 rooms,
			// indices 4, 3 and 2 go and the chain resumes from room 1.
			if (RegenFlag) {
				for (int x = 0, j = RoomList.Count - 1; j > 0 && x < 3; x++, j--) {
					i--;

					GameObject go = RoomList [j];
					go.name = "REJECTED";
					EnemiesCurrent -= go.GetComponent<RoomBehaviour> ().EnemyCount;
					GameObject.DestroyImmediate (go);
					RoomList.RemoveAt (j);

				}
				RoomList.TrimExcess ();
				last_room = RoomList [RoomList.Count - 1].GetComponent<RoomBehaviour> ();
				RegenFlag = false;

			}

		} while(i < max);
		int roomNumber = 0;
		// Walls are built for every room before any room runs CleanUpHangingWalls in the next
		// loop.
		foreach (GameObject go in RoomList) {
			RoomBehaviour rb = go.GetComponent<RoomBehaviour> ();
			rb.MakeWalls ();
		}
		foreach (GameObject go in RoomList) { 
			roomNumber++;
			go.gameObject.name = "ROOM_" + roomNumber;
			go.GetComponent<RoomBehaviour> ().CleanUpHangingWalls ();
			go.GetComponent<RoomBehaviour> ().MakeDestructibles (false);
			go.GetComponent<RoomBehaviour> ().MakeCrates ();

			//traps should not be in trap rooms
			if (!go.GetComponent<RoomBehaviour> ().TrapRoom) {
				go.GetComponent<RoomBehaviour> ().MakeTraps ();
			}
			go.GetComponent<RoomBehaviour> ().MakeStatic ();
		}

		if (UnityEngine.Random.Range (0.0f, 1.0f) < RescueBias) {
			makeRescue ();
		}
		makeEntrance ();
		makeExit ();
		makeMinEnemies ();

		GameManager.Instance.LastCheckpoint = EntrancePos;
	}
	private void makeMinEnemies () {
		int k = 0;
		// The loop relies on SpawnEnemy raising EnemiesCurrent. Either way, k stops it after 10
		// tries. Rooms are picked from index 2 to Count - 3.
		while (EnemiesCurrent < EnemiesMin && k < 10) {
			k++;
			int index = UnityEngine.Random.Range (2, RoomList.Count - 2);
			RoomList [index].GetComponent<RoomBehaviour> ().SpawnEnemy ();
		}
	}
	public Vector3 EntrancePos;
	private void makeEntrance () {
		Vector3 v = Vector3.zero;
		
		int i = -1;
		// A zero vector from MakeObjectiveLoc means no spot was found, so the search moves forward
		// from the first room until one succeeds.
		do {
			i++;
			v = RoomList [i].GetComponent<RoomBehaviour> ().MakeObjectiveLoc (3f);
		} while(v == Vector3.zero);
		RoomList [i].GetComponent<RoomBehaviour> ().SpawnEntrance (v);
	}
	private void makeRescue () {
		Vector3 v = Vector3.zero;
		int i = 0;
		int j = 0;
		// The rescue gets five random tries in rooms 1 to Count - 3 and is skipped if all five
		// fail.
		do {
			i = UnityEngine.Random.Range (1, RoomList.Count - 2);
			v = RoomList [i].GetComponent<RoomBehaviour> ().MakeObjectiveLoc (3f);
			j++;
		} while(v == Vector3.zero && j < 5);
		if (v != Vector3.zero)
		RoomList [i].GetComponent<RoomBehaviour> ().SpawnRescue (v);
	}
	private void makeExit () {
		Vector3 v = Vector3.zero;

		// The exit search mirrors the entrance search, walking backward from the last room.
		int i = RoomList.Count;
		do {
			i--;
			v = RoomList [i].GetComponent<RoomBehaviour> ().MakeObjectiveLoc (3f);
		} while(v == Vector3.zero);
		RoomList [i].GetComponent<RoomBehaviour> ().SpawnExit (v);
	}
	public List<GameObject> RoomList;
	/// <summary>
	/// Makes an empty room carrying a RoomBehaviour and a child named "Static".
	/// </summary>
	private GameObject makeRoomObject () {
		

		GameObject room = new GameObject();
		room.AddComponent<RoomBehaviour> ();
		GameObject stat = new GameObject();
		stat.name = "Static";
		stat.transform.SetParent (room.transform);
		return room;
	}
	/// <summary>
	/// Stage number i selects the background sprite, the room quad texture and the tile atlas path
	/// kept in TileAtlas. The scene must contain CanvasBackground/Image and Backgrounds/roomQuad.
	/// </summary>
	public void MakeStageAssets (int i) {
		string bottomTile = "Sprites/Stages/Stage" + i + "/outerBackground";
		string sideTile = "Sprites/Stages/Stage" + i + "/roomBackground";
		string tiles = "Atlases/Stage" + i + "Tiles";
		TileAtlas = tiles;
		GameObject.Find ("CanvasBackground").transform.Find("Image").gameObject.GetComponent<UnityEngine.UI.Image> ().sprite = AssetManager.Instance.LoadSprite (bottomTile);
		GameObject.Find ("Backgrounds").transform.Find ("roomQuad").gameObject.GetComponent<MeshRenderer> ().material.mainTexture = AssetManager.Instance.LoadTexture (sideTile);
	}
	/// <summary>
	/// Pairs a spawn weight with a resource path. Awake clears EnemyList, so the three defaults
	/// above fill it on the first Generate.
	/// </summary>
	public struct EnemySpawn {
		public float chance;
		public string path;
		public EnemySpawn (float c, string p) {
			chance = c;
			path = p;
		}
	}
}
