using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    // The gameplay scene as RoomManager needs it: Main Camera (CameraTarget), AudioManager, GameStage (RoomManager), the stage
    // looks CanvasBackground/Image and Backgrounds/roomQuad; the level prefabs registered; Random seeded.
    static RoomManager Stage(int seed, GameMode mode = GameMode.ENDLESS, int level = 1, int sector = 1)
    {
        Prefabs.Register();
        Prefabs.RegisterLevel();
        Host.SetActiveScene(GameManager.GAME_SCENE);
        Host.Seed(seed);
        GameManager.Instance.Mode = mode;
        GameManager.Instance.CurrentLevel = level;
        GameManager.Instance.CurrentSector = sector;
        GameManager.Instance.GameStarted = true;
        new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget), typeof(AudioManager)).tag = "MainCamera";
        Prefabs.Node(new GameObject("CanvasBackground", typeof(RectTransform)), "Image", typeof(Image));
        new GameObject("roomQuad", typeof(MeshRenderer)).transform.SetParent(new GameObject("Backgrounds").transform);
        return new GameObject("GameStage").AddComponent<RoomManager>();
    }

    static RoomManager Build(int seed, GameMode mode = GameMode.ENDLESS, int level = 1, int sector = 1)
    {
        RoomManager rooms = Stage(seed, mode, level, sector);
        rooms.MakeStageAssets(1);
        rooms.Generate(rooms.gameObject);
        return rooms;
    }

    static List<Transform> All(RoomManager rooms, string name)
    {
        return rooms.GetComponentsInChildren<Transform>().Where(t => t.name.Contains(name)).ToList();
    }

    [Fact]
    public void ASeededRunBuildsJoinedRoomsFromEntranceToExit()
    {
        RoomManager rooms = Build(3);
        List<RoomBehaviour> list = rooms.RoomList.Select(r => r.GetComponent<RoomBehaviour>()).ToList();

        Assert.InRange(list.Count, 6, 11);
        Assert.Equal(Enumerable.Range(1, list.Count).Select(i => "ROOM_" + i), list.Select(r => r.name));
        for (int i = 0; i < list.Count; i++)
            for (int j = i + 1; j < list.Count; j++)
            {
                Bounds a = list[i].GetComponent<BoxCollider2D>().bounds, b = list[j].GetComponent<BoxCollider2D>().bounds;
                // Overlap depth is the smaller of the x and y overlaps. Two rooms sharing a wall
                // overlap 1 in x and 8 in y, giving 1 and passing. Rooms apart give a negative
                // depth.
                float depth = Mathf.Min(Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x), Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y));
                Assert.True(depth <= 1f, "rooms " + i + " and " + j + " overlap");   // joined rooms share their one-unit wall
            }
        // Every room but the first must hold a door, counting inactive walls too.
        Assert.All(list.Skip(1), r => Assert.Contains(r.GetComponentsInChildren<WallProperties>(true), w => w.IsDoor));
        Assert.All(list, r => Assert.True(r.transform.Find("Static").GetComponentsInChildren<WallProperties>().Length > 10));
        Assert.NotEmpty(All(rooms, "Light_"));
        Assert.NotEmpty(All(rooms, "Destructible_").Concat(All(rooms, "Civilian_")));
        Assert.NotEmpty(All(rooms, "Crate"));
        Assert.NotNull(list[0].transform.Find("Entrance"));
        Assert.NotNull(list.Last().transform.Find("Exit"));
        Assert.Equal(list[0].transform.Find("Entrance").position, GameManager.Instance.LastCheckpoint);
        Assert.True(rooms.EnemiesCurrent >= 3);
        Assert.Equal("Atlases/Stage1Tiles", rooms.TileAtlas);
        Assert.Equal("outerBackground", GameObject.Find("CanvasBackground").transform.Find("Image").GetComponent<Image>().sprite.name);
        Assert.Equal("roomBackground", GameObject.Find("Backgrounds").transform.Find("roomQuad").GetComponent<MeshRenderer>().material.mainTexture.name);

        Host.RunSeconds(1f);
        int waiting = rooms.GetComponentsInChildren<RoomSpawnRuntime>().Length;
        // The match is by prefix because Unity gives instantiated copies a "(Clone)" suffix.
        int teleported = GameObject.FindGameObjectsWithTag("Enemy").Count(e => new[] { "Scout", "Soldier", "Tank" }.Any(e.name.StartsWith));
        // After a second, every counted enemy is either still waiting in a spawner or already in
        // the world, never both or neither.
        Assert.Equal(rooms.EnemiesCurrent, waiting + teleported);
    }

    // A room away from the origin opens the door that no other room lies beyond: with one past its right wall, its left.
    [Fact]
    public void ARoomOpensTheDoorNoOtherRoomLiesBeyond()
    {
        RoomManager rooms = Stage(1);
        rooms.HorizontalRoomBias = 1f;
        // If both positions are centres, the room spans x 32..48 and this box spans 52..68, wholly
        // past the room's right wall.
        Prefabs.Box("Next", "Rooms", 60f, 0f, 16f, 8f).AddComponent<RoomBehaviour>();
        RoomBehaviour room = new GameObject("ROOM_1").AddComponent<RoomBehaviour>();
        room.Manager = rooms;
        room.IsFirst = true;
        room.create(new Vector2(40f, 0f), new Vector2(16f, 8f));
        Assert.Equal(RoomBehaviour.WallLoc.LEFT, room.ExitLoc);
        // The room found a free side, so no regeneration is requested.
        Assert.False(rooms.RegenFlag);
    }

    // The boss room is the second to last: endless level 8 always the drone, boss rush the next boss in turn (level 2: the
    // hunter), a campaign boss level by its sector (3: the mech); other endless levels have none.
    [Theory]
    [InlineData(GameMode.ENDLESS, 8, 1, "DroneBossEndless")]
    [InlineData(GameMode.BOSSRUSH, 2, 1, "HunterBossEndless")]
    [InlineData(GameMode.CAMPAIGN, 11, 3, "MechBossEndless")]
    [InlineData(GameMode.ENDLESS, 9, 1, null)]
    public void ABossLevelPutsTheChosenBossRoomBeforeTheLast(GameMode mode, int level, int sector, string boss)
    {
        RoomManager rooms = Build(5, mode, level, sector);

        // FirstOrDefault yields null for rooms without a direct boss child, so the list stays
        // aligned with RoomList. Index Count - 2 is then the second-to-last room.
        List<string> bosses = rooms.RoomList.Select(r => r.GetComponentsInChildren<Transform>().FirstOrDefault(c => c.parent == r.transform && c.name.EndsWith("BossEndless")))
            .Select(t => t == null ? null : t.name).ToList();
        // A boss level holds exactly one boss room; other levels hold none.
        Assert.Equal(boss == null ? 0 : 1, bosses.Count(b => b != null));
        if (boss != null) Assert.Equal(boss, bosses[bosses.Count - 2]);
    }

    // Traps come in by level: vertical spikes from 4, horizontal from 8, lasers from 12, saws from 16.
    [Theory]
    [InlineData(3, 1, new string[0])]
    [InlineData(4, 10, new[] { "SpikeVertical" })]
    [InlineData(8, 2, new[] { "SpikeVertical", "SpikeHorizontal" })]
    [InlineData(12, 1, new[] { "SpikeVertical", "SpikeHorizontal", "Laser" })]
    [InlineData(16, 1, new[] { "SpikeVertical", "SpikeHorizontal", "Laser", "Saw" })]
    public void TrapsComeInByLevel(int level, int seed, string[] allowed)
    {
        RoomManager rooms = Build(seed, GameMode.ENDLESS, level);

        // Trap objects are named "<kind> Trap", so stripping the suffix and removing duplicates
        // leaves the set of kinds placed.
        string[] kinds = All(rooms, " Trap").Select(t => t.name.Replace(" Trap", "")).Distinct().ToArray();
        // Assert.Subset takes the superset first: every kind found must be allowed at this level.
        Assert.Subset(new HashSet<string>(allowed), new HashSet<string>(kinds));
        // The newest kind must actually appear. Each row's seed has to give a layout that contains
        // it, and another seed may not.
        if (allowed.Length > 0) Assert.Contains(allowed.Last(), kinds);
    }

    // Play scene: camera, music, stage with a floor (top y = 0), the HUD power list, and the starter alien (6: unarmed;
    // 0: Eddie, with his gun) at (0, 1).
    static GameObject Play(int seed = 1, bool popups = false, int starter = 6)
    {
        Prefabs.Register();
        Prefabs.RegisterAlien();
        Prefabs.RegisterBullet();
        Prefabs.RegisterWeaponArt();
        Prefabs.RegisterLevel();
        Host.SetActiveScene(GameManager.GAME_SCENE);
        Host.Seed(seed);
        GameManager.Instance.GameStarted = true;
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget), typeof(AudioManager));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographicSize = 8f;
        var stage = new GameObject("GameStage");
        var floor = new GameObject("Floor", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Obstacles") };
        floor.GetComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
        // A 40 x 1 box centred at y -0.5 puts the floor's top at y 0, so the alien at y 1 starts
        // just above it.
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.transform.SetParent(stage.transform);
        var room = new GameObject("Room", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Rooms") };
        room.GetComponent<BoxCollider2D>().size = new Vector2(40f, 22f);
        // A 40 x 22 box centred at y 10 spans y -1..21, covering the floor and the space above it.
        room.transform.position = new Vector3(0f, 10f, 0f);
        room.transform.SetParent(stage.transform);
        // Effects spawned by coins, abductions and jump traps are loaded by these names and would
        // fail to load without them.
        foreach (string fx in new[] { "Particles/CoinGet", "Particles/abduct/abduct_anim", "JumpTrapParticle" })
            Host.RegisterAsset(fx, new GameObject(fx, typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        GameObject list = Prefabs.Node(new GameObject("CanvasUI", typeof(RectTransform)), "Power List");
        Prefabs.Node(list, "Text");
        if (popups)
        {
            Prefabs.PowerUpScreen();
            // The popup screen brings its own Power List, so the handler must go on the one Find
            // now returns.
            list = GameObject.Find("CanvasUI").transform.Find("Power List").gameObject;
        }
        var icon = new GameObject("PowerIcon", typeof(RectTransform));
        Prefabs.Node(icon, "Icon", typeof(Image));
        Prefabs.Node(icon, "Ammo/Text", typeof(Text));
        (list.GetComponent<PowerListHandler>() ?? list.AddComponent<PowerListHandler>()).Prefab = icon;
        Host.RunFrame();   // the scene's objects start before the party comes in
        GameObject alien = Prefabs.Leader(starter, new Vector3(0f, 1f, 0f));
        // A second frame lets the leader start before the test drives it.
        Host.RunFrame();
        return alien;
    }

    static GameObject Spawn(string path, Vector3 at)
    {
        // Spawned objects go under GameStage, where later tests count coins and pickups.
        var go = (GameObject)Object.Instantiate(AssetManager.Instance.Load(path), at, Quaternion.identity);
        go.transform.SetParent(GameObject.Find("GameStage").transform);
        return go;
    }

    // A room's RoomZoomControl zooms the camera and sets its offset when the player comes in, and back when it leaves;
    // the camera follows its target with that offset.
    [Fact]
    public void EnteringARoomZoomsAndOffsetsTheFollowingCamera()
    {
        GameObject alien = Play();
        var room = new GameObject("Room", typeof(MeshRenderer), typeof(BoxCollider2D));
        room.GetComponent<BoxCollider2D>().size = new Vector2(12f, 10f);
        room.transform.position = new Vector3(0f, 4f, 0f);
        RoomZoomControl zoom = room.AddComponent<RoomZoomControl>();
        zoom.EnterZoom = 5f;
        zoom.EnterOffset = new Vector3(0f, 2f, 0f);
        zoom.ExitZoom = 9f;
        // Two seconds let the zoom settle; the checks allow two decimals of drift.
        Host.RunSeconds(2f);

        Camera cam = Camera.main;
        Assert.Equal(5f, cam.orthographicSize, 2);
        Assert.Equal(new Vector3(0f, 2f, 0f), cam.GetComponent<CameraTarget>().TargetOffset);
        // The camera follows the alien with the room's 2-unit offset added.
        Assert.Equal(alien.transform.position.y + 2f, cam.transform.position.y, 2);

        // The room's 12-wide collider centred at x 0 spans -6..6, so x 15 is outside it.
        alien.transform.position = new Vector3(15f, 1f, 0f);
        Host.RunSeconds(2f);
        Assert.Equal(9f, cam.orthographicSize, 2);
        Assert.Equal(Vector3.zero, cam.GetComponent<CameraTarget>().TargetOffset);
        Assert.Equal(15f, cam.transform.position.x, 1);
    }

    // A launch pad throws the player up; a damaging trap hurts and pushes it away once when touched.
    [Fact]
    public void ALaunchPadThrowsAndASpikeHurtsAndPushesOnce()
    {
        GameObject alien = Play();
        var pad = new GameObject("JumpPad", typeof(SpriteRenderer), typeof(BoxCollider2D));
        pad.transform.position = new Vector3(0f, 0.5f, 0f);
        pad.AddComponent<ObstacleForce>();
        Host.RunSeconds(0.3f);
        Assert.True(alien.transform.position.y > 4f);

        Object.Destroy(pad);
        // Three seconds let the alien land before the spike goes in.
        Host.RunSeconds(3f);
        Entity life = alien.GetComponent<Entity>();
        int life0 = life.GetHealth() + life.GetShield();
        // Half a unit to the left, so the trap touches the alien at once.
        GameObject spike = Spawn("Traps/Spike", alien.transform.position + new Vector3(-0.5f, 0f, 0f));
        spike.GetComponentInChildren<BoxCollider2D>().isTrigger = true;
        spike.GetComponentInChildren<ObstacleDamage>().Damage = 10;
        Host.RunFrame();
        Assert.Equal(life0 - 10, life.GetHealth() + life.GetShield());
        // The push is taken from the vertical velocity of 4 right after the hit.
        Assert.Equal(4f, alien.GetComponent<CollisionControl2D>().GetVelocity().y, 2);
        Host.RunSeconds(1f);
        // Another second in contact costs nothing more: the trap hurts once.
        Assert.Equal(life0 - 10, life.GetHealth() + life.GetShield());
    }

    // A laser waits its delay (charging in its last half second), fires its beam for its period, rests, then goes idle.
    [Fact]
    public void ALaserChargesFiresAndRests()
    {
        Play();
        GameObject laser = Spawn("Traps/LaserVariable", new Vector3(0f, 5f, 0f));
        ObstacleLaser l = laser.GetComponent<ObstacleLaser>();
        l.Delay = 1f; l.Period = 0.5f; l.ActiveTime = 1f;
        GameObject beam = laser.transform.Find("Beam").gameObject;
        DragonBonesSprite anim = laser.GetComponent<DragonBonesSprite>();
        // Checks land at 0.7 s (inside the last half second of the 1 s delay), at 1.2 s (past the
        // delay, within the 0.5 s period) and at 2.7 s.
        Host.RunSeconds(0.7f);
        Assert.True(anim.IsCurrentStateName("charging"));
        Assert.False(beam.activeSelf);
        Host.RunSeconds(0.5f);
        Assert.True(anim.IsCurrentStateName("fire"));
        Assert.True(beam.activeSelf);
        Host.RunSeconds(1.5f);
        Assert.True(anim.IsCurrentStateName("idle"));
        Assert.False(beam.activeSelf);
    }

    // A crate (CoverPlayer) goes after its fifth hit; a destructible after its fourth drops CoinSpawnRate/2 coins and counts,
    // its first hit showing the damage sprite set on its prefab, with a fire.
    [Fact]
    public void HitsWearDownCoverAndDestructiblesWhichDropCoins()
    {
        Play();
        var damaged = new Sprite("dest_0011", new Vector2(1f, 1f));
        ((GameObject)Resources.Load("Destructible")).GetComponent<DestructibleLife>().Sprites.Add(damaged);
        GameObject crate = Spawn("Crate", new Vector3(5f, 0.5f, 0f));
        GameObject dest = Spawn("Destructible", new Vector3(-5f, 0.5f, 0f));
        dest.AddComponent<BoxCollider2D>();
        // Registered before the hits, since the first hit spawns it as a child.
        Host.RegisterAsset("DestructibleFire", new GameObject("DestructibleFire", typeof(ParticleSystem)));
        // After four hits each, the crate must survive (it goes on the fifth) while the
        // destructible goes.
        for (int i = 0; i < 4; i++) { crate.SendMessage("OnHit"); dest.SendMessage("OnHit"); }
        Assert.Same(damaged, dest.GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(dest.transform.Find("DestructibleFire(Clone)"));
        Host.RunSeconds(1f);
        // Unity's overloaded == makes a destroyed object compare equal to null; Assert.NotNull
        // would not see that.
        Assert.True(crate != null);
        Assert.True(dest == null);
        // CoinSpawnRate/2 comes to one coin here.
        Assert.Single(GameObject.Find("GameStage").GetComponentsInChildren<PickUpCoin>());
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_OBJECTS].progress);

        crate.SendMessage("OnHit");
        Host.RunSeconds(1f);
        Assert.True(crate == null);
    }

    // A coin within a unit goes to the score and the purse; with CoinMagnet one 2.5 units away is pulled in first.
    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 1)]
    public void CoinsAddToTheScoreAndAMagnetPullsThem(bool magnet, int got)
    {
        GameObject alien = Play();
        if (magnet) alien.AddComponent<CoinMagnet>();
        // At 2.5 units the coin lies outside the one-unit pickup reach, so only the magnet brings
        // it in.
        GameObject coin = Spawn("Coins", alien.transform.position + new Vector3(2.5f, 0f, 0f));
        Host.RunSeconds(2f);
        Assert.Equal(got, GameManager.Instance.GetCurrentScore());
        Assert.Equal(got, SaveManager.Instance.GetCoins());
        Assert.Equal(magnet, coin == null);

        // At 0.5 units this coin is within reach with or without the magnet.
        Spawn("Coins", alien.transform.position + new Vector3(0.5f, 0f, 0f));
        Host.RunSeconds(1f);
        Assert.Equal(got + 1, GameManager.Instance.GetCurrentScore());
    }

    // A civilian touched is abducted: CollectCivs counts, it drops CoinSpawnRate coins and goes; a checkpoint moves LastCheckpoint.
    [Fact]
    public void ACivilianIsAbductedForCoinsAndACheckpointMovesTheRespawn()
    {
        GameObject alien = Play();
        GameObject civ = Spawn("Civilian", alien.transform.position + new Vector3(1f, 0f, 0f));
        var cp = new GameObject("Checkpoint", typeof(SpriteRenderer));
        // The checkpoint sits half a unit left of and above the alien, so it is touched in the
        // same half second.
        cp.transform.position = alien.transform.position + new Vector3(-0.5f, 0.5f, 0f);
        cp.AddComponent<PickUpCheckpoint>();
        Host.RunSeconds(0.5f);
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_CIVILIANS].progress);
        Assert.Equal(2, GameObject.Find("GameStage").GetComponentsInChildren<PickUpCoin>().Length);
        Assert.Equal(cp.transform.position, GameManager.Instance.LastCheckpoint);
        Host.RunSeconds(1f);
        Assert.True(civ == null);
    }

    // The exit arms (its text says so) once the player is within 5 units; in boss rush only once no enemy is left.
    [Theory]
    [InlineData(GameMode.ENDLESS, 4f, false, true)]
    [InlineData(GameMode.ENDLESS, 6f, false, false)]
    [InlineData(GameMode.BOSSRUSH, 4f, true, false)]
    [InlineData(GameMode.BOSSRUSH, 4f, false, true)]
    public void TheExitArmsNearThePlayer(GameMode mode, float distance, bool enemyLeft, bool armed)
    {
        GameObject alien = Play();
        GameManager.Instance.Mode = mode;
        // A bare object with the Enemy tag is enough to count as an enemy left.
        if (enemyLeft) new GameObject("Enemy").tag = "Enemy";
        // Distances 4 and 6 fall on either side of the 5-unit arming radius.
        GameObject exit = Spawn("ExitDoor", alien.transform.position + new Vector3(distance, 0f, 0f));
        Host.RunSeconds(0.5f);
        // An unarmed exit may hold a null or an empty text; both are read as "".
        Assert.Equal(armed ? LocalizableText.getLocalTextAt("exit_ready") : "", exit.GetComponentInChildren<TextMesh>().text ?? "");
    }

    // The HUD lists the leader's powers, also when the party comes in before the list's first frame.
    [Fact]
    public void ThePowerListShowsAPartyThatCameInBeforeItsFirstFrame()
    {
        GameObject list = Prefabs.PlayScene().transform.Find("Power List").gameObject;
        var leader = new GameObject("Leader", typeof(BuffList));
        leader.GetComponent<BuffList>().AddBuff(new BuffBase { DisplayText = "LVL 1" });
        // The source is added before the list has run a frame; one frame must then be enough to
        // show it.
        list.GetComponent<PowerListHandler>().AddSource(leader);
        Host.RunFrame();
        Assert.Contains(list.GetComponentsInChildren<Text>(), t => t.text == "LVL 1");
    }

    // A rescue capsule touched opens the power-up screen with three different choices, none an alien in the party or
    // locked; choosing one (here a stat) applies it to the leader, lists it in the HUD, and the game goes on.
    [Fact]
    public void ARescueCapsuleOffersThreePowersAndChoosingOneAppliesAndListsIt()
    {
        GameObject alien = Play(1, popups: true);
        var capsule = new GameObject("RescuedUnit", typeof(SpriteRenderer), typeof(Animator));
        capsule.transform.position = alien.transform.position;
        capsule.AddComponent<PickUpSelection>();
        Host.RunSeconds(0.5f);

        Transform popup = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PowerUpPopup");
        Assert.True(popup.gameObject.activeInHierarchy);
        string[] texts = Enumerable.Range(1, 3).Select(i => popup.Find("Selection" + i).Find("Text").GetComponent<Text>().text).ToArray();
        Assert.Equal(3, texts.Distinct().Count());
        string rescue = LocalizableText.getLocalTextAt("power_rescue");
        // Alien 6 is the starter and already in the party, so its rescue must not be offered.
        Assert.DoesNotContain(rescue + SaveManager.Instance.CharData[6].name, texts);
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_UPGRADES].progress);

        // alien 6 carries no weapon: pick a power that is not a weapon stat
        string[] bodyPowers = new[] { "power_health", "power_shield", "power_coins", "power_jump" }.Select(LocalizableText.getLocalTextAt).ToArray();
        // FindIndex gives a 0-based index or -1. Adding 1 makes it match the 1-based "Selection"
        // names and turns "not found" into 0.
        int pick = System.Array.FindIndex(texts, bodyPowers.Contains) + 1;
        Assert.True(pick > 0);
        popup.Find("Selection" + pick).GetComponent<EventTrigger>().Fire(EventTriggerType.PointerClick);
        Host.RunSeconds(0.5f);
        BuffBase buff = alien.GetComponent<BuffList>().GetBuffWithGenericName(texts[pick - 1]);
        Assert.NotNull(buff);
        // The first pick of a power gives a bonus of 1.
        Assert.Equal(1, buff.GenericBonus);
        Transform listed = GameObject.Find("CanvasUI").transform.Find("Power List");
        Assert.Contains(listed.GetComponentsInChildren<Text>(), t => t.text == buff.DisplayText);
        Assert.False(popup.gameObject.activeInHierarchy);
    }

    // A jump (space) beside the armed exit ends the stage: time slows to half and the stage counts. At endless level 3
    // ((3 + 1) % 4 == 0) the power-up screen opens at the exit 0.66 s later, and the level ends once a power is chosen.
    [Fact]
    public void AJumpBesideTheArmedExitEndsTheStageAndEveryFourthEndlessLevelOffersPowersFirst()
    {
        GameObject alien = Play(1, popups: true, starter: 0);   // Eddie's gun takes any power offered
        GameManager.Instance.CurrentLevel = 3;
        Transform popup = GameObject.Find("CanvasTransition").transform.Find("Popup");
        // The popup is hidden first, so the check below proves the exit sequence opened it.
        popup.gameObject.SetActive(false);
        Spawn("ExitDoor", alien.transform.position + new Vector3(0.5f, 0f, 0f));
        // Half a second lets the exit arm with the alien 0.5 units away.
        Host.RunSeconds(0.5f);
        // The key is held for exactly one frame, as a single press.
        Host.SetKey("space", true);
        Host.RunFrame();
        Host.SetKey("space", false);
        Assert.Equal(0.5f, Time.timeScale);
        Host.RunFrame();
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_STAGES].progress);

        // At half time scale the 0.66 s wait takes 1.32 s of unscaled time, so 1.5 s covers it
        // whichever clock it runs on.
        Host.RunSeconds(1.5f);
        Assert.True(popup.Find("PowerUpPopup").gameObject.activeInHierarchy);
        // The level does not advance until a power is chosen.
        Assert.Equal(3, GameManager.Instance.CurrentLevel);
        popup.Find("PowerUpPopup").Find("Selection1").GetComponent<EventTrigger>().Fire(EventTriggerType.PointerClick);
        Host.RunSeconds(0.5f);
        Assert.Equal(4, GameManager.Instance.CurrentLevel);
    }

    // With alien 1 unlocked too (0 is from the start), the screen offers to rescue one not in the party: choosing it builds
    // the alien (CreateAlien) at the leader and chains it (CloneAdd); the party grows.
    [Fact]
    public void ChoosingARescueBringsTheAlienIntoTheParty()
    {
        // The unlock must come before the scene is built so alien 1 can be offered.
        SaveManager.Instance.SetUnitUnlocked(1, true);
        GameObject alien = Play(7, popups: true);
        var capsule = new GameObject("RescuedUnit", typeof(SpriteRenderer), typeof(Animator));
        capsule.transform.position = alien.transform.position;
        capsule.AddComponent<PickUpSelection>();
        Host.RunSeconds(0.5f);

        Transform popup = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PowerUpPopup");
        int pick = Prefabs.Choice(popup, "power_rescue");
        Assert.True(pick > 0);
        string text = popup.Find("Selection" + pick).Find("Text").GetComponent<Text>().text;
        popup.Find("Selection" + pick).GetComponent<EventTrigger>().Fire(EventTriggerType.PointerClick);
        Host.RunSeconds(0.5f);

        GameObject rescued = Assert.Single(alien.GetComponent<CharControl>().CloneList);
        int index = rescued.GetComponent<CharControl>().DataIndex;
        Assert.Equal(LocalizableText.getLocalTextAt("power_rescue") + SaveManager.Instance.CharData[index].name, text);
        // The party lists the starter first, then the rescued alien.
        Assert.Equal(new List<int> { 6, index }, GameManager.Instance.AlienIndices());
        Assert.True(rescued.activeInHierarchy);
        Assert.Equal(alien.transform.position.x, rescued.transform.position.x, 0);
    }

    // A dropped power-up (its kind rolled at Start: the seed picks it) is taken by the leader once ready: HEALTH heals,
    // the others add their buff.
    [Theory]
    [InlineData(1, null)]
    [InlineData(3, typeof(RapidFireBuff))]
    [InlineData(0, typeof(InterceptorBuff))]
    [InlineData(2, typeof(SeekerBuff))]
    public void ADroppedPowerUpHealsOrAddsItsBuff(int seed, System.Type buff)
    {
        GameObject alien = Play(1, starter: 0);
        Entity life = alien.GetComponent<Entity>();
        int full = life.GetHealth();
        life.TakeDamage(10, null, new GameObject("Soldier"));
        int hurt = life.GetHealth();
        // Reseeded after the scene is built, so the power-up's roll at Start depends on this seed
        // alone.
        Host.Seed(seed);
        Spawn("PowerUp", alien.transform.position);
        Host.RunSeconds(1.5f);

        Assert.Empty(GameObject.Find("GameStage").GetComponentsInChildren<PickupPowerup>());
        // A heal restores full health; a buff leaves the damage taken.
        Assert.Equal(buff == null ? full : hurt, life.GetHealth());
        foreach (System.Type t in new[] { typeof(RapidFireBuff), typeof(InterceptorBuff), typeof(SeekerBuff) })
            Assert.Equal(t == buff, alien.GetComponents<MonoBehaviour>().Any(c => c.GetType() == t));
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_MODS].progress);
    }

    // Stage looks: a saw wears its tileset's bones and a civilian Civilian2's or Civilian3's; a ReplaceTileset tile takes its
    // same-named sprite from Atlases/Stage<TileSet>Tiles; with the camera gone to (70, 40), LoopingBackgrounds jumps its tile
    // 128 x 72 after it, QuadTextureParallax keeps its quad on the camera and scrolls its texture by 3 x and 6 y of the travel,
    // and CameraParallax shifts by XFactor of the x travel (the lights' 0.01).
    [Fact]
    public void StageLooksFollowTheTilesetAndTheCamera()
    {
        GameManager.Instance.TileSet = 2;
        // Level 16 is where saws start, so the saw checks have traps to look at.
        RoomManager rooms = Build(1, GameMode.ENDLESS, 16);
        Assert.NotEmpty(All(rooms, "Saw Trap"));
        Assert.All(All(rooms, "Saw Trap"), t => Assert.Equal("Sprites/Stages/Stage2/Traps/saw", t.GetComponent<DragonBonesSprite>().DragonBonesPath));
        Assert.All(All(rooms, "Light_"), t => Assert.Equal(0.01f, t.GetComponent<CameraParallax>().XFactor));
        var civ = (GameObject)Object.Instantiate(AssetManager.Instance.Load("Civilian"));
        Assert.Contains(civ.GetComponent<DragonBonesSprite>().DragonBonesPath, new[] { "Sprites/Humans/Civilian2/DragonBones", "Sprites/Humans/Civilian3/DragonBones" });

        var floor = new Sprite("floor1", new Vector2(1f, 1f));
        Host.RegisterAsset("Atlases/Stage2Tiles", new Atlas { Items = new Object[] { floor } });
        var tile = new GameObject("Tile", typeof(SpriteRenderer));
        // A distinct sprite with the same name; Assert.Same below proves the swap came from the
        // atlas.
        tile.GetComponent<SpriteRenderer>().sprite = new Sprite("floor1", new Vector2(1f, 1f));
        tile.AddComponent<ReplaceTileset>();
        GameObject loop = new GameObject("Loop", typeof(LoopingBackgrounds));
        GameObject quad = new GameObject("Quad", typeof(MeshRenderer), typeof(QuadTextureParallax));
        GameObject shift = new GameObject("Shift");
        shift.transform.position = new Vector3(3f, 0f, 0f);
        shift.AddComponent<CameraParallax>().XFactor = 0.5f;
        Host.RunFrame();
        Assert.Same(floor, tile.GetComponent<SpriteRenderer>().sprite);

        Camera.main.transform.position = new Vector3(70f, 40f, 0f);
        Host.RunFrame();
        Assert.Equal(new Vector3(128f, 72f, 0f), loop.transform.position);
        Assert.Equal(new Vector3(70f, 40f, 0f), quad.transform.position);
        Vector2 scroll = quad.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex");
        Assert.True(scroll.x > 0f);
        // The x offset scales with 3 × 70 and the y offset with 6 × 40, so y/x = 240 / 210 ≈
        // 1.143, whatever the common factor.
        Assert.Equal(40f * 6f / (70f * 3f), scroll.y / scroll.x, 3);
        // The start x of 3 plus 0.5 × 70 of camera travel gives 38.
        Assert.Equal(3f + 35f, shift.transform.localPosition.x, 3);
    }
}
