using System.Linq;
using UnityEngine;
using Xunit;

// The six bosses and their arena: each boss as the level holds it (a child of its room, tag Enemy on the Enemies layer, a box
// moved by CollisionControl2D, Entity, AnimatorSheet, BossForceField, its weapons and movement beside its phases script, which
// looks them up with GetComponent, and the children it Finds), with the player alien spawned by the game in reach.
public class BossTests : GameTest
{
    static GameObject Box(string name, string layer, float x, float y, float w, float h)
    {
        var box = new GameObject(name, typeof(BoxCollider2D));
        box.layer = LayerMask.NameToLayer(layer);
        box.transform.position = new Vector3(x, y, 0f);
        box.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        return box;
    }

    // The game scene (camera, stage, CanvasUI with the Power List and BossLife, CanvasTransition with Warning) and an arena
    // room (Rooms layer, x -15..15, y -1..21, its origin at the bottom left on the floor, as the bosses' RoomCenter (28, 5) takes it) with a floor (top y = 0) and walls; the starter alien spawned at (0, 2).
    static Entity Arena()
    {
        Prefabs.Register();
        Prefabs.RegisterAlien();
        Prefabs.RegisterBullet();
        Prefabs.RegisterDrops();
        GameManager.Instance.GameStarted = true;
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget));
        cam.tag = "MainCamera";
        new GameObject("AudioManager", typeof(AudioManager));
        new GameObject("GameStage");
        var canvas = new GameObject("CanvasUI");
        var powerList = new GameObject("Power List", typeof(PowerListHandler));
        powerList.transform.SetParent(canvas.transform);
        new GameObject("Text").transform.SetParent(powerList.transform);
        GameObject life = Prefabs.Node(canvas, "BossLife");
        Prefabs.Node(life, "Window/HP", typeof(UnityEngine.UI.Image));
        Prefabs.Node(life, "Window/SH", typeof(UnityEngine.UI.Image));
        Prefabs.Node(life, "Window/Name", typeof(UnityEngine.UI.Text));
        life.AddComponent<BossLifeHandler>();
        GameObject warning = Prefabs.Node(new GameObject("CanvasTransition"), "Warning");
        Prefabs.Node(warning, "Image", typeof(UnityEngine.UI.Image));
        warning.SetActive(false);
        foreach (string path in new[] { "Particles/EnemyShoot", "Particles/GalakZ/GalakZ", "Particles/teleport/teleport_anim", "Particles/teleport_weld/tp_anim", "DestructibleFire", "EnemyTeleport", "YellowExplosion" })
            Host.RegisterAsset(path, new GameObject(path.Split('/').Last(), typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        Host.RegisterAsset("Enemies/Bosses/ForcefieldSprite", new GameObject("ForcefieldSprite", typeof(SpriteRenderer)));
        GameObject room = Box("Room", "Rooms", -15f, 0f, 30f, 22f);
        room.GetComponent<BoxCollider2D>().offset = new Vector2(15f, 10f);
        room.AddComponent<RoomBehaviour>();
        Box("Floor", "Obstacles", 0f, -0.5f, 30f, 1f);
        Box("WallLeft", "Obstacles", -14.5f, 5f, 1f, 12f);
        Box("WallRight", "Obstacles", 14.5f, 5f, 1f, 12f);
        GameManager.Instance.LastCheckpoint = new Vector3(0f, 2f, 0f);
        GameManager.Instance.SetStarter(6);
        GameManager.Instance.ContinueAlien();
        Entity player = cam.GetComponent<CameraTarget>().targetObject.GetComponent<Entity>();
        Host.RunFrame();
        player.AddMaxHealth(970);
        player.SetHealth(1000);
        return player;
    }

    // An enemy summoned by a boss, as its prefab holds it: a box on the Enemies layer, Entity, VisionMesh, and more components.
    static void RegisterEnemy(string path, params System.Type[] components)
    {
        var enemy = new GameObject(path.Split('/').Last(), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(BuffList));
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemies");
        Host.RegisterAsset(path, enemy);
        enemy.AddComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
        enemy.AddComponent<Entity>().health = 10;
        enemy.AddComponent<VisionMesh>();
        foreach (System.Type c in components) enemy.AddComponent(c);
    }

    // A boss of 30 health in the room at (x, y), with the named children and the parts in the order given (its phases last:
    // their Awake looks the others up).
    static Entity Boss(float x, float y, string[] children, params System.Type[] parts)
    {
        var boss = new GameObject("Boss", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(BuffList));
        boss.tag = "Enemy";
        boss.layer = LayerMask.NameToLayer("Enemies");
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
        var bullet = (GameObject)Object.Instantiate(Resources.Load("Bullet"), player.transform.position, Quaternion.identity);
        bullet.transform.SetParent(GameObject.Find("GameStage").transform);
        boss.TakeDamage(damage, bullet.GetComponent<Bullet>(), player.gameObject);
        Object.Destroy(bullet);
    }

    static int StageCount(string name)
    {
        Transform stage = GameObject.Find("GameStage").transform;
        return Enumerable.Range(0, stage.childCount).Count(i => stage.GetChild(i).name == name);
    }

    static int BossCoins()
    {
        return GameObject.Find("GameStage").GetComponentsInChildren<PickUpCoin>().Count(c => c.Value == 5 && c.Temporary);
    }

    // Death (BossDeathDrops): three coins of 5 (CoinSpawnRate 2 x 1.5) beside the enemy's own drop, a BossKill, a second of slow motion, the crash and its fires.
    static void AssertDeathDrops(Entity boss, Entity player)
    {
        Hit(boss, 100, player);
        Assert.True(boss.IsDead());
        Assert.Equal(3, BossCoins());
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
        RegisterEnemy("Enemies/AlarmLaser");
        RegisterEnemy("Enemies/AlarmDrone");
        Entity boss = Boss(6f, 1f, new[] { "LaserVariable" }, typeof(DroneBossLaser), typeof(DroneBossAllDir), typeof(DroneBossMovement), typeof(DroneBossPhases));
        boss.GetComponent<DroneBossMovement>().RoomCenter = new Vector3(15f, 5f, 0f);
        DroneBossPhases phases = boss.GetComponent<DroneBossPhases>();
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

        AssertDeathDrops(boss, player);
    }

    [Fact]
    public void GunshipBossTradesGunsForHomingMissilesThenSummonsSoldiersAndFiresItsLasers()
    {
        Entity player = Arena();
        RegisterEnemy("Enemies/SoldierHunter", typeof(SoldierShoot));
        Entity boss = Boss(6f, 6f, new[] { "Armature", "LaserCenter", "LaserLeft", "LaserRight" }, typeof(GunshipBossGuns), typeof(GunshipBossHMissiles), typeof(GunshipBossMovement), typeof(GunshipBossPhases));
        boss.GetComponent<GunshipBossMovement>().RoomCenter = new Vector3(15f, 5f, 0f);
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
        Assert.Equal(2, boss.transform.parent.GetComponentsInChildren<SoldierShoot>().Length);
        Assert.True(boss.transform.Find("LaserCenter").gameObject.activeSelf);

        AssertDeathDrops(boss, player);
        Assert.True(boss.transform.Find("LaserCenter") == null);
    }
}
