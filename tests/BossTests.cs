using System.Linq;
using UnityEngine;
using Xunit;
using static Prefabs;

// The six bosses and their arena: each boss as the level holds it (a child of its room, tag Enemy on the Enemies layer, a box
// moved by CollisionControl2D, Entity, AnimatorSheet, BossForceField, its weapons and movement beside its phases script, which
// looks them up with GetComponent, and the children it Finds), with the player alien spawned by the game in reach.
public class BossTests : GameTest
{
    // The game scene (camera, stage, CanvasUI with the Power List and BossLife, CanvasTransition with Warning, the effects the
    // bosses load) and an arena room (Rooms layer, x -15..15, y -1..21, its origin on the floor at the left as the bosses'
    // RoomCenter (28, 5) takes it) with a floor (top y = 0) and walls; the starter alien spawned at (0, 2), given 1000 health.
    static Entity Arena()
    {
        // The alien, bullet and drop prefabs are registered before the alien spawns below and
        // before Hit loads "Bullet".
        Prefabs.Register();
        Prefabs.RegisterAlien();
        Prefabs.RegisterBullet();
        Prefabs.RegisterDrops();
        GameObject canvas = PlayScene();
        // The HP, SH and Name nodes exist before BossLifeHandler is added; the tests later read
        // Window/HP's scale and Window/Name's text.
        GameObject life = Prefabs.Node(canvas, "BossLife");
        Prefabs.Node(life, "Window/HP", typeof(UnityEngine.UI.Image));
        Prefabs.Node(life, "Window/SH", typeof(UnityEngine.UI.Image));
        Prefabs.Node(life, "Window/Name", typeof(UnityEngine.UI.Text));
        life.AddComponent<BossLifeHandler>();
        GameObject warning = Prefabs.Node(new GameObject("CanvasTransition"), "Warning");
        Prefabs.Node(warning, "Image", typeof(UnityEngine.UI.Image));
        // Warning starts hidden; the room-lock test expects it shown only once the player is
        // inside.
        warning.SetActive(false);
        // Each effect is a bare object named after the last path segment, e.g.
        // "Particles/GalakZ/GalakZ" gives "GalakZ".
        foreach (string path in new[] { "Particles/EnemyShoot", "Particles/GalakZ/GalakZ", "Particles/teleport/teleport_anim", "Particles/teleport_weld/tp_anim", "DestructibleFire", "EnemyTeleport", "YellowExplosion" })
            Host.RegisterAsset(path, new GameObject(path.Split('/').Last(), typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        Host.RegisterAsset("Enemies/Bosses/ForcefieldSprite", new GameObject("ForcefieldSprite", typeof(SpriteRenderer)));
        // The box sits at (-15, 0); the offset (15, 10) puts its 30 x 22 centre at (0, 10), so it
        // spans x -15..15 and y -1..21.
        GameObject room = Box("Room", "Rooms", -15f, 0f, 30f, 22f);
        room.GetComponent<BoxCollider2D>().offset = new Vector2(15f, 10f);
        room.AddComponent<RoomBehaviour>();
        // Centre -0.5 and height 1 put the floor's top at y = 0.
        Box("Floor", "Obstacles", 0f, -0.5f, 30f, 1f);
        // Walls centred at x ±14.5 and 1 wide leave inner faces at ±14; centre 5 and height 12
        // make them stand from y -1 to 11.
        Box("WallLeft", "Obstacles", -14.5f, 5f, 1f, 12f);
        Box("WallRight", "Obstacles", 14.5f, 5f, 1f, 12f);
        Entity player = Prefabs.Leader(6, new Vector3(0f, 2f, 0f)).GetComponent<Entity>();
        Host.RunFrame();
        // The max is raised before SetHealth, so the assertions can count damage down from 1000.
        player.AddMaxHealth(970);
        player.SetHealth(1000);
        return player;
    }

    // An enemy a boss summons, as its prefab holds it: a box on the Enemies layer moved by CollisionControl2D, Entity, its parts.
    static void RegisterEnemy(string path, params System.Type[] components)
    {
        var enemy = new GameObject(path.Split('/').Last(), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(BuffList));
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemies");
        Host.RegisterAsset(path, enemy);
        // 1 << layer is a mask with only the Obstacles bit set.
        enemy.AddComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
        // 10 health, so any summoned enemy dies to a single hit of 10 or more.
        enemy.AddComponent<Entity>().health = 10;
        foreach (System.Type c in components) enemy.AddComponent(c);
    }

    // A boss of 30 health in the room at (x, y), with the named children and the parts in the order given (its phases last:
    // their Awake looks the others up).
    static Entity Boss(float x, float y, string[] children, params System.Type[] parts)
    {
        var boss = new GameObject("Boss", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(BuffList));
        boss.tag = "Enemy";
        boss.layer = LayerMask.NameToLayer("Enemies");
        // A child of Room: the tests count summons and soldiers among boss.transform.parent's
        // children.
        boss.transform.SetParent(GameObject.Find("Room").transform);
        boss.transform.position = new Vector3(x, y, 0f);
        boss.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        foreach (string child in children)
            new GameObject(child).transform.SetParent(boss.transform, false);
        boss.AddComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
        Entity entity = boss.AddComponent<Entity>();
        entity.health = 30;
        entity.timeOut = -1f;
        boss.AddComponent<AnimatorSheet>();
        boss.AddComponent<BossForceField>();
        foreach (System.Type part in parts) boss.AddComponent(part);
        return entity;
    }

    // A hit by a bullet the player shot from where it stands.
    static void Hit(Entity boss, int damage, Entity player)
    {
        // The bullet lives under GameStage only for this TakeDamage call and is destroyed right
        // after.
        var bullet = (GameObject)Object.Instantiate(Resources.Load("Bullet"), player.transform.position, Quaternion.identity);
        bullet.transform.SetParent(GameObject.Find("GameStage").transform);
        boss.TakeDamage(damage, bullet.GetComponent<Bullet>(), player.gameObject);
        Object.Destroy(bullet);
    }

    static int BossCoins()
    {
        // Only temporary coins worth 5 count, so other coins on the stage do not change the
        // number.
        return GameObject.Find("GameStage").GetComponentsInChildren<PickUpCoin>().Count(c => c.Value == 5 && c.Temporary);
    }

    // Death (BossDeathDrops): three coins of 5 (CoinSpawnRate 2 x 1.5) beside the enemy's own drop, a BossKill, a second of
    // slow motion, the crash and its fires.
    static void AssertDeathDrops(Entity boss, Entity player)
    {
        // 100 is more than any boss has left (30 at most), so this hit always kills.
        Hit(boss, 100, player);
        Assert.True(boss.IsDead());
        Assert.Equal(3, BossCoins());
        // One boss killed, so the bosses achievement stands at 1.
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_BOSSES].progress);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(LayerMask.NameToLayer("Destructibles"), boss.gameObject.layer);
        Assert.Equal(5, Enumerable.Range(0, boss.transform.childCount).Count(i => boss.transform.GetChild(i).name == "DestructibleFire(Clone)"));
        Host.RunSeconds(2.1f);   // a second of game time at half speed
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DroneBossFiresItsLaserThenSummonsAndTurnsItsTurretOnAsItsHealthFalls()
    {
        Entity player = Arena();
        RegisterEnemy("Enemies/AlarmLaser", typeof(VisionMesh));
        RegisterEnemy("Enemies/AlarmDrone", typeof(VisionMesh));
        // RoomCenter (15, 5) is room-local; with the room's origin at (-15, 0) it is world (0, 5).
        Entity boss = Boss(6f, 1f, new[] { "LaserVariable" }, typeof(DroneBossLaser), typeof(DroneBossAllDir), typeof(DroneBossMovement), typeof(DroneBossPhases));
        boss.GetComponent<DroneBossMovement>().RoomCenter = new Vector3(15f, 5f, 0f);
        DroneBossPhases phases = boss.GetComponent<DroneBossPhases>();
        // 1.6 s covers the laser's first shot: 1000 - 10 = 990.
        Host.RunSeconds(1.6f);
        Assert.Equal(990, player.GetHealth());    // the laser's first shot

        Hit(boss, 4, player);                      // 26/30: a summoned alarm laser, the shield re-armed
        Assert.Equal(2, phases.Phase);
        Assert.True(boss.transform.Find("ForcefieldSprite(Clone)").gameObject.activeSelf);
        Host.RunSeconds(1f);
        Assert.NotNull(GameObject.Find("AlarmLaser(Clone)"));

        Hit(boss, 4, player);                      // 22/30: patrol
        Hit(boss, 6, player);                      // 16/30: the laser stops, the turret fires all round after 1.5 s
        Assert.Equal(4, phases.Phase);
        int health = player.GetHealth();
        Host.RunSeconds(3.5f);
        Assert.True(player.GetHealth() < health);
        Assert.NotEqual(6f, boss.transform.position.x);

        GameObject beam = boss.transform.Find("LaserVariable").gameObject;
        // The beam is switched off by hand, so it would show as active again only if phase 5's
        // delayed beam fired.
        beam.SetActive(false);
        // Both hits land in the same frame, so phase 6 begins before phase 5's 2 s delay runs out.
        Hit(boss, 6, player);                      // 10/30: the beam 2 s later, unless
        Hit(boss, 4, player);                      // 6/30: the turret's last phase comes first
        Assert.Equal(6, phases.Phase);
        Host.RunSeconds(2.1f);
        // Still off after 2.1 s: the beam phase 5 scheduled never came.
        Assert.False(beam.activeSelf);

        AssertDeathDrops(boss, player);
    }

    [Fact]
    public void GunshipBossTradesGunsForHomingMissilesThenSummonsSoldiersAndFiresItsLasers()
    {
        Entity player = Arena();
        RegisterEnemy("Enemies/SoldierHunter", typeof(SoldierShoot));
        Entity boss = Boss(6f, 6f, new[] { "Armature", "LaserCenter", "LaserLeft", "LaserRight" }, typeof(GunshipBossGuns), typeof(GunshipBossHMissiles), typeof(GunshipBossMovement), typeof(GunshipBossPhases));
        boss.GetComponent<GunshipBossMovement>().RoomCenter = new Vector3(15f, 5f, 0f);
        // The three lasers start off; the phase-4 check needs LaserCenter to be turned on by the
        // boss.
        foreach (string laser in new[] { "LaserCenter", "LaserLeft", "LaserRight" }) boss.transform.Find(laser).gameObject.SetActive(false);
        GunshipBossPhases phases = boss.GetComponent<GunshipBossPhases>();
        Host.RunSeconds(2f);
        Assert.True(player.GetHealth() < 1000);    // the guns

        Hit(boss, 4, player);                      // 26/30: the guns stop, the homing missiles start 3 s later
        Assert.Equal(2, phases.Phase);
        Host.RunSeconds(3f);                       // the guns' last shots are spent
        int health = player.GetHealth();
        Host.RunSeconds(3f);
        Assert.True(player.GetHealth() < health);

        Hit(boss, 4, player);                      // 22/30: high ground
        Hit(boss, 6, player);                      // 16/30: two soldiers, the three lasers after 3 s
        Assert.Equal(4, phases.Phase);
        Host.RunSeconds(3.5f);
        // Soldiers are counted among the room's children, so they must spawn inside the room.
        Assert.Equal(2, boss.transform.parent.GetComponentsInChildren<SoldierShoot>().Length);
        Assert.True(boss.transform.Find("LaserCenter").gameObject.activeSelf);

        AssertDeathDrops(boss, player);
        // After the crash LaserCenter is no longer under the boss.
        Assert.True(boss.transform.Find("LaserCenter") == null);
    }

    [Fact]
    public void HunterBossSummonsArmedMiniHuntersThenAddsScreenMissiles()
    {
        Entity player = Arena();
        RegisterEnemy("Enemies/Bosses/Minihunter", typeof(AnimatorSheet), typeof(EnemyAIFloat));
        Entity boss = Boss(-6f, 3f, new[] { "Armature" }, typeof(HunterBossGuns), typeof(HunterBossHMissiles), typeof(HunterBossSMissiles), typeof(HunterBossMovement), typeof(HunterBossPhases));
        HunterBossMovement movement = boss.GetComponent<HunterBossMovement>();
        movement.RoomCenter = new Vector3(15f, 5f, 0f);
        // Bounds are room-local: x 3..27 is world -12..12 with the room's origin at x -15.
        movement.BoundMinX = 3f; movement.BoundMaxX = 27f; movement.BoundMinY = 1f; movement.BoundMaxY = 12f;
        HunterBossPhases phases = boss.GetComponent<HunterBossPhases>();
        Host.RunSeconds(2f);
        Assert.True(player.GetHealth() < 1000);    // the guns (4 a shot)

        Hit(boss, 4, player);                      // 26/30: runs from the player, a mini-hunter with a gun
        Assert.Equal(2, phases.Phase);
        Assert.True(movement.RunX);
        Host.RunSeconds(1f);
        // The mini-hunter's gun is the one HunterBossGuns in the room that is not the boss's own.
        HunterBossGuns miniGun = boss.transform.parent.GetComponentsInChildren<HunterBossGuns>().Single(g => g != boss.GetComponent<HunterBossGuns>());
        Assert.Equal(1f, miniGun.Burst);

        Hit(boss, 4, player);                      // 22/30: guns off, a mini-hunter with a shotgun
        Host.RunSeconds(1f);
        Hit(boss, 6, player);                      // 16/30: one with homing missiles
        Host.RunSeconds(1f);
        // Damage 4 + 4 + 6 + 6 = 20 leaves 10/30; four mini-hunters by now: gun, shotgun,
        // missiles, shotgun.
        Hit(boss, 6, player);                      // 10/30: one more with a shotgun; screen missiles and guns 3 s later
        Assert.Equal(5, phases.Phase);
        Host.RunSeconds(1f);
        Transform room = boss.transform.parent;
        // Both shotguns belong to mini-hunters; of the two homing launchers one is the boss's own.
        Assert.Equal(4, room.GetComponentsInChildren<EnemyAIFloat>().Length);
        Assert.Equal(2, room.GetComponentsInChildren<XMaleBossShotgun>().Length);
        Assert.Equal(2, room.GetComponentsInChildren<HunterBossHMissiles>().Length);
        // 1 + 2.5 s after phase 5 began, so the screen missiles (3 s) are under way before health
        // is read.
        Host.RunSeconds(2.5f);
        int health = player.GetHealth();
        Host.RunSeconds(6f);
        Assert.True(player.GetHealth() < health);

        AssertDeathDrops(boss, player);
    }

    // The mech walks the floor between x -12 and 12.
    static Entity Mech()
    {
        Entity boss = Boss(-6f, 1f, new[] { "Armature" }, typeof(MechBossTrackingShot), typeof(MechBossRockets), typeof(MechBossVMissiles), typeof(MechBossKnockback), typeof(MechBossMovement), typeof(MechBossPhases));
        MechBossMovement movement = boss.GetComponent<MechBossMovement>();
        // Both y bounds at 1, the floor height here: the room's origin is at y 0.
        movement.RoomCenter = new Vector3(15f, 1f, 0f);
        movement.BoundMinX = 3f; movement.BoundMaxX = 27f; movement.BoundMinY = 1f; movement.BoundMaxY = 1f;
        return boss;
    }

    [Fact]
    public void MechBossSwitchesFromTrackingShotsToRocketsToVerticalMissilesThenJumps()
    {
        Entity player = Arena();
        Entity boss = Mech();
        MechBossMovement movement = boss.GetComponent<MechBossMovement>();
        MechBossPhases phases = boss.GetComponent<MechBossPhases>();
        Host.RunSeconds(2f);
        Assert.True(player.GetHealth() < 1000);    // a tracking shot blows up where the player stood

        Hit(boss, 4, player);                      // 26/30: runs, the rockets 2 s later
        Assert.Equal(2, phases.Phase);
        Assert.True(movement.RunX);
        Host.RunSeconds(2f);                       // the last tracking shot is spent
        int health = player.GetHealth();
        Host.RunSeconds(3f);
        Assert.True(player.GetHealth() < health);

        Hit(boss, 4, player);                      // 22/30: follows, tracking shots in bursts of 4
        Hit(boss, 6, player);                      // 16/30: the vertical missiles 2 s later
        Assert.Equal(4, phases.Phase);
        Host.RunSeconds(2f);
        health = player.GetHealth();
        Host.RunSeconds(4f);
        Assert.True(player.GetHealth() < health);

        Hit(boss, 6, player);                      // 10/30
        Hit(boss, 4, player);                      // 6/30: jumps, closer and faster
        Assert.Equal(6, phases.Phase);
        Assert.True(movement.Jumping);
        Assert.Equal(5f, movement.RangeToTarget);

        AssertDeathDrops(boss, player);
    }

    [Fact]
    public void XMaleBossShowsItsLifeBarAndTradesSmgForShotgunThenMissiles()
    {
        Entity player = Arena();
        Entity boss = Boss(-6f, 1f, new[] { "Armature" }, typeof(XMaleBossSMG), typeof(XMaleBossShotgun), typeof(XMaleBossMissile), typeof(XMaleBossAI), typeof(XMaleBossPhases));
        XMaleBossAI ai = boss.GetComponent<XMaleBossAI>();
        ai.RoomCenter = new Vector3(15f, 5f, 0f);
        // x 3..27 in the room is world -12..12.
        ai.MinX = 3f; ai.MaxX = 27f;
        XMaleBossPhases phases = boss.GetComponent<XMaleBossPhases>();
        Host.RunSeconds(2f);
        Assert.True(player.GetHealth() < 1000);    // the SMG
        GameObject bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
        Assert.False(bossLife.activeSelf);

        Hit(boss, 6, player);                      // 24/30: the life bar shows; follows, the shotgun 2 s later
        Assert.Equal(2, phases.Phase);
        Assert.True(bossLife.activeSelf);
        Assert.Equal("Boss", bossLife.transform.Find("Window").Find("Name").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(ai.WillFollow && !ai.WillRun);
        Host.RunSeconds(2f);
        int health = player.GetHealth();
        Host.RunSeconds(3f);
        Assert.True(player.GetHealth() < health);
        // The HP bar at 24/30 = 0.8, compared to 3 decimals.
        Assert.Equal(0.8f, bossLife.transform.Find("Window").Find("HP").localScale.x, 3);

        Hit(boss, 6, player);                      // 18/30: teleports between platforms, the SMG again
        Hit(boss, 8, player);                      // 10/30: runs, the missiles 2 s later, the SMG stays off
        Assert.Equal(4, phases.Phase);
        Assert.True(ai.WillPlatform && ai.WillRun);
        Host.RunSeconds(2f);
        health = player.GetHealth();
        Host.RunSeconds(4f);
        Assert.True(player.GetHealth() < health);
        // Read by reflection because the SMG's _isActive is private.
        Assert.False((bool)typeof(XMaleBossSMG).GetField("_isActive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(boss.GetComponent<XMaleBossSMG>()));

        AssertDeathDrops(boss, player);
    }

    [Fact]
    public void XFemaleBossTradesKunaiForSlashesThenBoomerangThenBoth()
    {
        Entity player = Arena();
        Host.RegisterAsset("Atlases/Projectiles", new Atlas { Items = new Object[] { new Sprite("projectile_tank", new Vector2(0.5f, 0.3f)) } });
        // The female boss uses XMaleBossAI too; only its weapons and phases differ from the male
        // boss's.
        Entity boss = Boss(-6f, 1f, new[] { "Armature" }, typeof(XFemaleBossKunai), typeof(XFemaleBossSlash), typeof(XFemaleBossBoomerang), typeof(XMaleBossAI), typeof(XFemaleBossPhases));
        XMaleBossAI ai = boss.GetComponent<XMaleBossAI>();
        ai.RoomCenter = new Vector3(15f, 5f, 0f);
        ai.MinX = 3f; ai.MaxX = 27f;
        XFemaleBossPhases phases = boss.GetComponent<XFemaleBossPhases>();
        Host.RunSeconds(2f);
        Assert.True(player.GetHealth() < 1000);    // the kunai

        Hit(boss, 6, player);                      // 24/30: follows at range 4, the slashes 2 s later
        Assert.Equal(2, phases.Phase);
        Assert.True(ai.WillFollow);
        Assert.Equal(4f, ai.RangeToTarget);
        Host.RunSeconds(2f);
        int health = player.GetHealth();
        Host.RunSeconds(3f);
        Assert.True(player.GetHealth() < health);

        Hit(boss, 6, player);                      // 18/30: runs at range 6, the boomerang 2 s later
        Assert.Equal(3, phases.Phase);
        Assert.True(ai.WillRun);
        Host.RunSeconds(2f);
        health = player.GetHealth();
        Host.RunSeconds(4f);
        Assert.True(player.GetHealth() < health);

        // 6 + 6 + 8 = 20 leaves 10/30: phase 4, the range back to 4.
        Hit(boss, 8, player);                      // 10/30: slashes and kunai together
        Assert.Equal(4, phases.Phase);
        Assert.Equal(4f, ai.RangeToTarget);

        AssertDeathDrops(boss, player);
    }

    [Fact]
    public void BossRoomLocksOnEntryWakesTheBossAndItsLifeBarThenOpensWhenCleared()
    {
        Entity player = Arena();
        Entity boss = Mech();
        GameObject room = GameObject.Find("Room");
        var door = new GameObject("Door", typeof(SpriteRenderer));
        door.SetActive(false);
        // The door starts inactive; the room shows it when it locks and hides it when cleared.
        room.GetComponent<RoomBehaviour>().addDoor(door);
        // Listing the boss in BossUnits is what puts it to sleep on entry and wakes it later.
        room.AddComponent<BossRoomLock>().BossUnits.Add(boss.gameObject);
        GameObject warning = GameObject.Find("CanvasTransition").transform.Find("Warning").gameObject;
        GameObject bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;

        Host.RunSeconds(3.2f);                     // the player is inside: the warning shows, the boss sleeps
        Assert.False(boss.gameObject.activeSelf);
        Assert.False(bossLife.activeSelf);
        Assert.True(warning.activeSelf);
        Assert.NotNull(warning.transform.Find("Image").GetComponent<PulseSprite>());
        Assert.False(door.activeSelf);
        Host.RunSeconds(1f);                       // the doors lock
        Assert.True(door.activeSelf);

        // 3.2 + 1 + 4.5 = 8.7 s in all before the boss must be awake.
        Host.RunSeconds(4.5f);                     // the boss teleports in and wakes with its life bar
        Assert.True(boss.gameObject.activeSelf);
        Assert.True(bossLife.activeSelf);
        Assert.Equal("Boss", bossLife.transform.Find("Window").Find("Name").GetComponent<UnityEngine.UI.Text>().text);
        // A y scale of 0 means the warning has closed once the boss wakes.
        Assert.Equal(0f, warning.transform.localScale.y);
        // Still 1000: the sleeping boss did no harm before it woke.
        Assert.Equal(1000, player.GetHealth());
        Host.RunSeconds(2f);
        Assert.True(player.GetHealth() < 1000);

        Hit(boss, 100, player);                    // cleared: the doors open 3 s later, the life bar goes
        Host.RunSeconds(5f);
        Assert.False(door.activeSelf);
        Assert.False(bossLife.activeSelf);
    }

    [Fact]
    public void BossTeleportHidesTheBossAfterItsHitsThenBringsItBackElsewhereInTheRoom()
    {
        Entity player = Arena();
        GameObject room = GameObject.Find("Room");
        room.transform.position = new Vector3(0f, 11f, 0f);   // BossTeleport takes the room's origin at its centre
        // Centre (0, 11) + (0, -1) = (0, 10) with 30 x 22 spans x -15..15 and y -1..21, as in the
        // other tests.
        room.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -1f);
        // RoomBehaviour's Size matches the collider's 30 x 22.
        room.GetComponent<RoomBehaviour>().Size = new Vector2(30f, 22f);
        // No phases script: DroneBossLaser is the part the test checks is switched off and on
        // again.
        Entity boss = Boss(-6f, 1f, new string[0], typeof(VisionMesh), typeof(DroneBossLaser), typeof(BossTeleport));
        boss.GetComponent<BossTeleport>()._hitMax = 2;
        Host.RunFrame();

        Hit(boss, 1, player);
        Assert.True(boss.enabled);
        Hit(boss, 1, player);                      // the second hit: gone for 3 s
        Assert.False(boss.enabled || boss.GetComponent<BoxCollider2D>().enabled || boss.GetComponent<DroneBossLaser>().enabled);
        Host.RunSeconds(3.1f);
        Assert.True(boss.enabled && boss.GetComponent<BoxCollider2D>().enabled && boss.GetComponent<DroneBossLaser>().enabled);
        Assert.NotEqual(new Vector3(-6f, 1f, 0f), boss.transform.position);
        // Back within x -12..12 and y 4..10: inside the room and off the floor.
        Assert.InRange(boss.transform.position.x, -12f, 12f);
        Assert.InRange(boss.transform.position.y, 4f, 10f);

        Hit(boss, 100, player);                    // ten coins of 5 and a BossKill
        Assert.Equal(10, BossCoins());
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_BOSSES].progress);
    }
}
