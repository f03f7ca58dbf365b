/*
 * Keeps the state of the current run in a lazily created singleton: mode, sector, level, score,
 * the party's alien indices, and the enemy levels and tile set of the level. A run starts through
 * a StartNew method, which resets the run and loads the gameplay scene. OnSceneStart builds the
 * rooms and spawns the party; OnSceneEnd, NextCampaignLevel and the restart methods set
 * CurrentLevel and the party, then load the scene again. CreateAlien builds aliens from
 * SaveManager's CharData, both for spawning and for the preload list. UpdateCampaignLevels writes
 * campaign progress to SagaMapManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameManager
{
    // The gameplay scene (no file names it) and the prefab every alien is built on
    public const string GAME_SCENE = "Game";
    public const string ALIEN_PREFAB = "Alien";

    private const string MAP_SCENE = "MapScreen";
    private const float COIN_RATE = 2f;
    /// <summary>
    /// Cap on the enemy levels set in initLevel.
    /// </summary>
    private const int MAX_ENEMY_LEVEL = 4;

    /// <summary>
    /// Loaded and instantiated inactive by ListAllPreloadables; a path that fails to load is
    /// skipped.
    /// </summary>
    private static readonly string[] PRELOAD_ENEMIES = new string[] {
        "Enemies/Scout", "Enemies/Soldier", "Enemies/Tank",
        "Enemies/Alarm", "Enemies/AlarmDrone", "Enemies/AlarmLaser"
    };

    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameManager();
            }

            return _instance;
        }
    }

    public void SelfDestruct()
    {
        // The next Instance call makes a fresh manager with default fields.
        _instance = null;
    }

    public GameMode Mode;
    public bool GameStarted = false;
    public bool ShowAchievements = false;

    public int CurrentLevel = 1;
    public int CurrentSector = 1;
    public int TileSet = 1;

    public int SoldierLevel = 0;
    public int TankLevel = 0;
    public int HeliLevel = 0;
    public int AlarmLevel = 0;

    public Vector3 LastCheckpoint = Vector3.zero;
    public int SkippedLevels = 0;
    public float CoinMultiplier = 0f;

    private int _score = 0;
    private int _starter = 0;
    /// <summary>
    /// Alien indices for the next spawn, leader first; holds alien 0 until a game starts.
    /// </summary>
    private List<int> _party = new List<int>() { 0 };

    #region score
    public int GetCurrentScore()
    {
        return _score;
    }

    // Coins picked up go to the purse at once; the score is the run's share of them
    public void AddScore(int i)
    {
        _score += i;
        SaveManager.Instance.AddCoins(i);
    }

    // Coins dropped per kill, doubled by the daily boost
    public float CoinSpawnRate()
    {
        // With CoinMultiplier 0 the rate is 2; with 1 it is 4.
        return COIN_RATE * (1f + CoinMultiplier);
    }
    #endregion

    #region difficulty
    public float LevelScale()
    {
        return CurrentLevel;
    }

    public int GetGameModeLevel()
    {
        if (Mode == GameMode.CAMPAIGN)
        {
            // Counts levels across sectors as if every earlier sector had as many levels as the
            // current one. E.g. level 2 of sector 3, with 5 levels per sector, gives 2*5+2 = 12.
            return (CurrentSector - 1) * SagaMapManager.Instance.Sectors[CurrentSector - 1].levels.Count + CurrentLevel;
        }

        return CurrentLevel;
    }

    // Boss rush goes through the five bosses in order (RoomManager picks by .2 steps)
    public float NextBossEnemy()
    {
        // Level 1 gives 0.1, level 2 gives 0.3, and so on up to 0.9 at level 5; level 6 wraps back
        // to 0.1. Each value is the middle of a 0.2 band.
        return ((CurrentLevel - 1) % 5 + 0.5f) * 0.2f;
    }

    private void initLevel()
    {
        // Integer division raises each enemy type at its own pace, each capped at 4. E.g. level 7
        // gives soldier 3, alarm 2, tank 1 and heli 1.
        SoldierLevel = Mathf.Min(CurrentLevel / 2, MAX_ENEMY_LEVEL);
        AlarmLevel = Mathf.Min(CurrentLevel / 3, MAX_ENEMY_LEVEL);
        TankLevel = Mathf.Min(CurrentLevel / 4, MAX_ENEMY_LEVEL);
        HeliLevel = Mathf.Min(CurrentLevel / 5, MAX_ENEMY_LEVEL);

        int stages = SagaMapManager.Instance.Sectors.Count;
        if (Mode == GameMode.CAMPAIGN)
        {
            TileSet = CurrentSector;
        }
        else if (Mode == GameMode.BOSSRUSH)
        {
            // Boss rush changes tile set every level and endless every four levels, both cycling
            // through the sector count. E.g. with 3 sectors, endless levels 1-4 use set 1, levels
            // 5-8 set 2, and level 13 wraps back to set 1.
            TileSet = (CurrentLevel - 1) % stages + 1;
        }
        else
        {
            TileSet = ((CurrentLevel - 1) / 4) % stages + 1;
        }
    }
    #endregion

    #region aliens
    public void SetStarter(int i)
    {
        _starter = i;
    }

    // The living aliens of the party, leader first
    public List<int> AlienIndices()
    {
        List<CharControl> party = new List<CharControl>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
        {
            CharControl control = go.GetComponent<CharControl>();
            // A Player-tagged object with CharControl needs an Entity here; dead aliens are left
            // out of the next party.
            if (control != null && !go.GetComponent<Entity>().IsDead())
            {
                party.Add(control);
            }
        }
        // The leader sorts first, since spawnParty gives it -1 and the clones 0. List.Sort is not
        // stable, so clones with equal numbers may come in any order.
        party.Sort((a, b) => a.CloneNumber.CompareTo(b.CloneNumber));

        List<int> indices = new List<int>();
        foreach (CharControl control in party)
        {
            indices.Add(control.DataIndex);
        }
        return indices;
    }

    public List<int> LockedAlienIndices()
    {
        List<int> locked = new List<int>();
        for (int i = 0; i < SaveManager.Instance.CharData.Count; i++)
        {
            // An alien is locked when it is not available or not unlocked in the save.
            if (!SaveManager.CharacterAvailable(i) || !SaveManager.Instance.GetUnitUnlocked(i))
            {
                locked.Add(i);
            }
        }
        return locked;
    }

    // Builds the alien from its CharData; it comes back inactive and hidden
    public GameObject CreateAlien(int index)
    {
        SaveManager.CharacterData data = SaveManager.Instance.CharData[index];

        GameObject alien = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load(ALIEN_PREFAB));
        // Deactivated before the components below are added, so they do not start until the alien
        // is activated.
        alien.SetActive(false);
        alien.name = alienName(index);
        // DataIndex comes from the entry's own index field, not from the list position passed in.
        alien.GetComponent<CharControl>().DataIndex = data.index;

        AnimatorBase rig = alien.GetComponent<AnimatorBase>();
        rig.SprRenderer = alien.GetComponent<SpriteRenderer>();
        rig.StateMachine = alien.GetComponent<Animator>();
        rig.PivotObject = alien;
        rig.SprRenderer.sprite = AssetManager.Instance.LoadSprite(data.sprite_key);
        rig.StateMachine.runtimeAnimatorController = AssetManager.Instance.LoadRuntimeAnimatorController(data.animator_key);

        alien.GetComponent<PreloadInterface>().PreloadFolders.Add(data.textures_folder);

        foreach (string component in data.components)
        {
            // Each entry names a type that Type.GetType resolves by its name string.
            alien.AddComponent(System.Type.GetType(component));
        }

        // The alien is left hidden as well as inactive; spawnAlien shows and activates it, while
        // the preload copies stay hidden.
        GOMacros.SetVisible(alien, false);
        return alien;
    }

    public void ContinueAlien()
    {
        // Only the starter is spawned at LastCheckpoint; _party is not changed.
        spawnParty(new List<int>() { _starter });
    }

    private string alienName(int index)
    {
        return LocalizableText.getEnglishTextOf(SaveManager.Instance.CharData[index].name);
    }

    private GameObject spawnAlien(int index)
    {
        GameObject alien = CreateAlien(index);
        GOMacros.SetVisible(alien, true);
        alien.SetActive(true);
        alien.transform.SetParent(GameObject.Find("GameStage").transform);
        // Every alien of the party is placed at the same LastCheckpoint.
        alien.transform.position = LastCheckpoint;
        return alien;
    }

    // The first alien leads and takes the input; the others follow as clones
    private void spawnParty(List<int> party)
    {
        GameObject leader = spawnAlien(party[0]);
        CharControl control = leader.GetComponent<CharControl>();
        control.ReceivePlayerInput = true;
        // CloneNumber -1 sorts the leader before the clones in AlienIndices.
        control.CloneNumber = -1;

        for (int i = 1; i < party.Count; i++)
        {
            GameObject clone = spawnAlien(party[i]);
            clone.GetComponent<CharControl>().ReceivePlayerInput = false;
            clone.GetComponent<CharControl>().ReceiveButtonInput = false;
            clone.GetComponent<CharControl>().CloneNumber = 0;
            control.CloneAdd(clone);
        }

        CameraTarget camTarget = GameObject.FindWithTag("MainCamera").GetComponent<CameraTarget>();
        camTarget.targetObject = leader;
        // The camera snaps to the checkpoint instead of easing in from where it was.
        camTarget.ResetCamera(LastCheckpoint);

        GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(leader);
    }

    // Objects PreloadManager warms up and destroys: the party and the common enemies
    public List<GameObject> ListAllPreloadables()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (int index in _party)
        {
            // Builds a separate inactive, hidden copy of each party alien; these are not the
            // aliens spawnParty places.
            list.Add(CreateAlien(index));
        }

        foreach (string path in PRELOAD_ENEMIES)
        {
            Object prefab = AssetManager.Instance.Load(path);
            if (prefab == null)
            {
                continue;
            }

            GameObject enemy = (GameObject)GameObject.Instantiate(prefab);
            enemy.SetActive(false);
            list.Add(enemy);
        }
        return list;
    }
    #endregion

    #region flow
    public void StartNewCampaignGame(int sector, int level)
    {
        startGame(GameMode.CAMPAIGN, sector, level);
    }

    public void StartNewEndlessGame()
    {
        // Endless starts at SkippedLevels, at least 1, and the skip is used up after one start.
        startGame(GameMode.ENDLESS, 1, Mathf.Max(1, SkippedLevels));
        SkippedLevels = 0;
    }

    public void StartNewBossGame()
    {
        startGame(GameMode.BOSSRUSH, 1, 1);
    }

    private void startGame(GameMode mode, int sector, int level)
    {
        Mode = mode;
        CurrentSector = sector;
        CurrentLevel = level;
        _score = 0;
        _party = new List<int>() { _starter };

        CoinMultiplier = 0f;
        // The boost is spent and the multiplier set to 1 only when GetGameBoostWillReset is false;
        // otherwise this game runs at the base rate.
        if (!DailyManager.Instance.GetGameBoostWillReset())
        {
            DailyManager.Instance.ConsumeGameBoost();
            CoinMultiplier = 1f;
        }

        // Logged before the level loads, with the mode as an int and the level from
        // GetGameModeLevel.
        AnalyticsManager.Instance.LogAlienStart(alienName(_starter), (int)Mode, GetGameModeLevel());
        loadLevel();
    }

    private void loadLevel()
    {
        // GameStarted stays false until OnSceneStart runs in the new scene; initLevel sets the
        // enemy levels and tile set before the load.
        GameStarted = false;
        initLevel();
        SceneManager.LoadScene(GAME_SCENE);
    }

    // After the preload: build the level and put the party at its entrance (the Tutorial is built by hand)
    public void OnSceneStart()
    {
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            // The Tutorial gets no rooms and no party spawn, and GameStarted stays false.
            return;
        }

        GameStarted = true;

        GameObject stage = GameObject.Find("GameStage");
        RoomManager rooms = stage.GetComponent<RoomManager>();
        if (rooms == null)
        {
            // A RoomManager is added when the stage has none.
            rooms = stage.AddComponent<RoomManager>();
        }
        rooms.MakeStageAssets(TileSet);
        rooms.Generate(stage);

        spawnParty(_party);
    }

    // Exit of an endless or boss rush level: the party goes on to the next one
    public void OnSceneEnd()
    {
        AchievementManager.Instance.SaveAchievements();
        // Only the living aliens go on, leader first; the score is not reset here, so it carries
        // across levels.
        _party = AlienIndices();
        CurrentLevel++;
        loadLevel();
    }

    public void OnGameOver()
    {
        AchievementManager.Instance.SaveAchievements();
        AnalyticsManager.Instance.LogAlienEnd(alienName(_starter), (int)Mode, GetGameModeLevel());

        GameStarted = false;
        // Mode, level and party are kept; only the score, the multiplier and GameStarted are
        // reset.
        _score = 0;
        CoinMultiplier = 0f;
    }
    #endregion

    #region campaign
    // The last level of each sector is its boss
    public bool IsCampaignBoss()
    {
        // Levels are 1-based, so the last one equals the sector's level count.
        return Mode == GameMode.CAMPAIGN && CurrentLevel == SagaMapManager.Instance.Sectors[CurrentSector - 1].levels.Count;
    }

    public string GetCampaignPath(int sector, int level)
    {
        // E.g. sector 2, level 3 gives "2 - 3".
        return sector + " - " + level;
    }

    public void NextCampaignLevel()
    {
        AchievementManager.Instance.SaveAchievements();

        // Below the last level, the next one loads with a fresh party and score; after the last,
        // the map scene loads and CurrentSector is left unchanged.
        if (CurrentLevel < SagaMapManager.Instance.Sectors[CurrentSector - 1].levels.Count)
        {
            CurrentLevel++;
            restartLevel();
        }
        else
        {
            SceneManager.LoadScene(MAP_SCENE);
        }
    }

    public void RestartCampaignLevel()
    {
        AchievementManager.Instance.SaveAchievements();
        restartLevel();
    }

    private void restartLevel()
    {
        _score = 0;
        // A restart always resets the party to the starter alone.
        _party = new List<int>() { _starter };
        loadLevel();
    }

    // After a cleared level: open the next level, or the next sector after a boss, or the epilogue after the last
    public void UpdateCampaignLevels()
    {
        SagaMapManager saga = SagaMapManager.Instance;
        SagaMapManager.SectorData sector = saga.Sectors[CurrentSector - 1];

        if (CurrentLevel < sector.levels.Count)
        {
            int next = CurrentLevel + 1;
            // Only a level beyond the furthest reached is opened, so replaying an earlier level
            // unlocks and logs nothing. E.g. clearing level 2 of 5 with lastLevel 2 sets lastLevel
            // to 3 and unlocks levels[2].
            if (sector.lastLevel < next)
            {
                sector.lastLevel = next;
                sector.levels[next - 1].unlocked = true;
                AnalyticsManager.Instance.LogCampaignUnlock(CurrentSector, next);
            }
        }
        else if (CurrentSector < saga.Sectors.Count)
        {
            int next = CurrentSector + 1;
            // Clearing a sector's last level opens the next sector and its first level, again only
            // when that sector has not been reached.
            if (saga.LastSector < next)
            {
                saga.LastSector = next;
                saga.Sectors[next - 1].unlocked = true;
                saga.Sectors[next - 1].levels[0].unlocked = true;
                AnalyticsManager.Instance.LogCampaignUnlock(next, 1);
            }
        }
        else
        {
            // Clearing the last level of the last sector sets both flags each time it is cleared.
            saga.TriggerEpilogue = true;
            saga.TriggerPostCredits = true;
        }

        // Sector data is saved on every path, even when nothing changed.
        saga.SaveSectors();
    }

    public void EndlessUnlocked()
    {
        SaveManager.Instance.SetEndlessUnlocked(true);
    }
    #endregion
}
