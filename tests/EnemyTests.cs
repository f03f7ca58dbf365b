using System.Linq;
using UnityEngine;
using Xunit;
using static Prefabs;

// Enemies, their weapons and spawners, in a room as the game builds it: "ROOM_1" (Rooms layer, RoomBehaviour with its
// RoomManager, x -10 to 10, y -1 to 11) with a floor (top y = 0, WallProperties of the room) and walls (inner faces x = ±8),
// camera, stage, HUD; the player is the starter alien 6 (no weapon) spawned by the game at (x, 0.5).
public class EnemyTests : GameTest
{
    /// <summary>
    /// Set by each Stage call. Only tests that have called Stage may read it.
    /// </summary>
    static RoomBehaviour Room;

    static GameObject Stage(float? playerX)
    {
        Prefabs.Register();
        Prefabs.RegisterAlien();
        Prefabs.RegisterDrops();
        GameObject canvas = PlayScene();
        // RoomSpawnRuntime's enemy pointers are looked for under "Locators".
        new GameObject("Locators", typeof(RectTransform)).transform.SetParent(canvas.transform);
        Host.RegisterAsset("Particles/teleport/teleport_anim", new GameObject("teleport_anim", typeof(SpriteRenderer)));
        Host.RegisterAsset("Atlases/Projectiles", new Atlas { Items = new Object[] { new Sprite("projectile_tank", new Vector2(0.5f, 0.3f)) } });
        Host.RegisterAsset("YellowExplosion", new GameObject("YellowExplosion", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        // Centred on (0, 5), 20 x 12: x from −10 to 10, y from −1 to 11.
        GameObject room = Box("ROOM_1", "Rooms", 0f, 5f, 20f, 12f);
        Room = room.AddComponent<RoomBehaviour>();
        Room.Size = new Vector2(20f, 12f);
        Room.Manager = new GameObject("RoomManager").AddComponent<RoomManager>();
        Room.Manager.EnemyList.Add(new RoomManager.EnemySpawn(1f, "Enemies/Soldier"));
        // Centre −0.5 and height 1 put the floor's top at y = 0.
        Box("Floor", "Obstacles", 0f, -0.5f, 20f, 1f).AddComponent<WallProperties>().Parent = Room;
        // Centre ±8.5 and width 1 put the inner faces at x = ±8.
        Box("WallLeft", "Obstacles", -8.5f, 5f, 1f, 12f);
        Box("WallRight", "Obstacles", 8.5f, 5f, 1f, 12f);
        // With no player x, the room is built with nobody in it, and null is returned.
        if (playerX == null) return null;
        GameObject alien = Prefabs.Leader(6, new Vector3(playerX.Value, 0.5f, 0f));
        // One frame so the game has spawned the leader before the caller uses it.
        Host.RunFrame();
        return alien;
    }

    static GameObject Spawn(string path, float x, float y = 0.5f)
    {
        // Tests change the registered prefab (shield, summons, OnEnter, StartAngle) before
        // spawning, so each copy starts with those values.
        var enemy = (GameObject)Object.Instantiate(Resources.Load(path), new Vector3(x, y, 0f), Quaternion.identity);
        // Summoned enemies are searched for under "GameStage" and the room, so spawned ones are
        // put under GameStage.
        enemy.transform.SetParent(GameObject.Find("GameStage").transform);
        return enemy;
    }

    static Vector2 Velocity(GameObject go) { return go.GetComponent<CollisionControl2D>().GetVelocity(); }

    static int Health(GameObject go) { return go.GetComponent<Entity>().GetHealth(); }

    // Runs frames until the condition holds (at most the given seconds); true if it did.
    static bool RunUntil(System.Func<bool> done, float seconds)
    {
        // The condition is checked after each frame, and the loop returns on the first frame it
        // holds.
        for (float t = 0f; t < seconds; t += Time.deltaTime) { Host.RunFrame(); if (done()) return true; }
        return false;
    }

    [Fact]
    public void WalkerPatrolsAndTurnsAtAWall()
    {
        Stage(null);
        Prefabs.RegisterEnemy("Enemies/Soldier", 20, typeof(EnemyAIWalk), typeof(SoldierShoot));
        GameObject soldier = Spawn("Enemies/Soldier", 5f);
        Host.RunSeconds(0.3f);
        Assert.Equal(5f, Velocity(soldier).x, 2);
        Assert.Equal(0.5f, soldier.transform.position.y, 2);

        // At 5/s from x 5, the soldier would reach 9.5 by 0.9 s; the right wall turns it first.
        Host.RunSeconds(0.6f);   // the right wall (x 7.5) turns it
        Assert.Equal(-5f, Velocity(soldier).x, 2);
        Assert.True(soldier.GetComponent<SpriteRenderer>().flipX);
        Assert.True(soldier.transform.position.x < 7.5f);
    }

    // A hit (a sniper's, from out of its sight) on a soldier or scout that has seen nobody yet lands on its shield or health;
    // with no target to turn to, it turns nowhere.
    [Theory]
    [InlineData("Enemies/Soldier", typeof(EnemyAIWalk), typeof(SoldierShoot), 0, 17)]
    [InlineData("Enemies/Soldier", typeof(EnemyAIWalk), typeof(SoldierShoot), 5, 20)]
    [InlineData("Enemies/Scout", typeof(EnemyAIScoutRun), typeof(EnemyScoutSpawn), 0, 17)]
    [InlineData("Enemies/Scout", typeof(EnemyAIScoutRun), typeof(EnemyScoutSpawn), 5, 20)]
    public void HitOnAnEnemyThatHasSeenNobodyLands(string path, System.Type ai, System.Type weapon, int shield, int health)
    {
        Stage(null);
        Prefabs.RegisterEnemy(path, 20, ai, weapon);
        ((GameObject)Resources.Load(path)).GetComponent<Entity>().shield = shield;
        GameObject enemy = Spawn(path, 5f);
        Host.RunSeconds(0.2f);
        float walk = Velocity(enemy).x;
        enemy.GetComponent<Entity>().TakeDamage(3, null, null);
        Host.RunFrame();
        // 3 damage on 20 health: 17 with no shield; a shield of 5 takes it all and health stays
        // 20.
        Assert.Equal(health, Health(enemy));
        // With nobody seen there is nothing to turn to, so the walking speed is unchanged.
        Assert.Equal(walk, Velocity(enemy).x, 2);
    }

    // In sector 1 a soldier's damage is at most the level + 1 (level 1: 2); in the Tutorial it deals 1.
    [Theory]
    [InlineData("Game", 2)]
    [InlineData("Tutorial", 1)]
    public void SoldierStopsFiresAtThePlayerInRangeThenWalksOn(string scene, int damage)
    {
        Host.SetActiveScene(scene);
        GameObject alien = Stage(3f);
        Prefabs.RegisterEnemy("Enemies/Soldier", 20, typeof(EnemyAIWalk), typeof(SoldierShoot));
        GameObject soldier = Spawn("Enemies/Soldier", -7f);
        int health = Health(alien);
        Host.RunSeconds(0.2f);
        Assert.Equal(5f, Velocity(soldier).x, 2);

        Assert.True(RunUntil(() => Velocity(soldier).x == 0f, 1f));   // in range (8) and sight: it stops and fires
        // The soldier stops within its range of 8 of the player at x 3, short of x −4.
        Assert.True(soldier.transform.position.x < -4f);
        Assert.True(RunUntil(() => Health(alien) < health, 4f));
        Assert.Equal(health - damage, Health(alien));

        // At 7.5 the player is about 12 from the soldier, out of its range.
        alien.transform.position = new Vector3(7.5f, 0.5f, 0f);          // out of reach: after its cooldown it walks on
        Assert.True(RunUntil(() => Velocity(soldier).x == 5f, 4f));
        Host.RunSeconds(0.5f);
        Assert.True(soldier.transform.position.x > -4.5f);
    }

    // Level 6 of sector 2, every enemy level at 1: damage and health grow as each weapon writes it.
    [Theory]
    [InlineData("Enemies/Soldier", typeof(SoldierShoot), typeof(EnemyAIWalk), -5f, 10, 26)]
    [InlineData("Enemies/Helicopter", typeof(HeliShoot), typeof(EnemyAIWalk), -5f, 18, 30)]
    [InlineData("Enemies/SoldierHunter", typeof(SwordSpecSlash), typeof(EnemyAIChase), -2f, 6, 26)]
    [InlineData("Enemies/Swarm", typeof(SwarmShoot), typeof(EnemyAIWalk), -5f, 2, 20)]
    [InlineData("Enemies/MechKick", typeof(MechKickShoot), typeof(EnemyAIWalk), -1.8f, 0, 20)]
    public void EnemyWeaponFiresAtThePlayerAndHurtsIt(string path, System.Type weapon, System.Type ai, float x, int damage, int health)
    {
        GameManager gm = GameManager.Instance;
        gm.CurrentSector = 2;
        gm.CurrentLevel = 6;
        gm.SoldierLevel = gm.TankLevel = gm.HeliLevel = gm.AlarmLevel = 1;
        GameObject alien = Stage(0f);
        Prefabs.RegisterEnemy(path, 20, ai, weapon);
        GameObject enemy = Spawn(path, x);
        int before = Health(alien);

        // A knockback lifting the player faster than 3 up also ends the wait.
        Assert.True(RunUntil(() => Health(alien) < before || Velocity(alien).y > 3f, 4f));
        Assert.Equal(before - damage, Health(alien));
        Assert.True(Velocity(alien).x > 0f);   // knocked away from the enemy
        Assert.Equal(health, Health(enemy));
    }

    // A chaser that has seen the player come within 3 stops; when the player gets away it jumps after it.
    [Fact]
    public void ChaserJumpsAfterThePlayer()
    {
        GameObject alien = Stage(7f);
        Prefabs.RegisterEnemy("Enemies/Chaser", 20, typeof(EnemyAIChase));
        GameObject chaser = Spawn("Enemies/Chaser", -4f);
        Host.RunSeconds(0.2f);
        alien.transform.position = chaser.transform.position + new Vector3(2f, 0f, 0f);
        Host.RunSeconds(0.3f);
        Assert.Equal(0f, Velocity(chaser).x, 2);

        alien.transform.position = chaser.transform.position + new Vector3(5f, 0f, 0f);
        Assert.True(RunUntil(() => Velocity(chaser).y > 0f, 0.5f));
        Assert.Equal(3.75f, Velocity(chaser).x, 2);
        Host.RunSeconds(0.2f);
        Assert.True(chaser.transform.position.y > 1f);
    }

    // A floater rises until the ceiling turns it, falls to the floor and rises again; the player in range stops it.
    [Fact]
    public void FloaterBobsBetweenCeilingAndFloorAndStopsForThePlayer()
    {
        GameObject alien = Stage(-6f);
        Box("Ceiling", "Obstacles", 0f, 3.5f, 20f, 1f);
        Prefabs.RegisterEnemy("Enemies/Floater", 20, typeof(EnemyAIFloat));
        GameObject floater = Spawn("Enemies/Floater", 2f, 1.5f);
        Host.RunSeconds(0.3f);
        Assert.Equal(3f, Velocity(floater).y, 2);
        Assert.True(RunUntil(() => Velocity(floater).y < 0f, 1f));
        // The ceiling's centre 3.5 and height 1 put its bottom face at 3, and the floater turns at
        // 2.5. It turns at 0.5 above the floor's top at 0.
        Assert.Equal(2.5f, floater.transform.position.y, 1);
        Assert.True(RunUntil(() => Velocity(floater).y > 0f, 2f));
        Assert.Equal(0.5f, floater.transform.position.y, 1);

        // 1.5 from the floater at x 2.
        alien.transform.position = new Vector3(3.5f, 0.5f, 0f);
        Host.RunSeconds(0.4f);
        Assert.Equal(0f, Velocity(floater).y, 2);
    }

    // A civilian that saw the player come within 3 stops; when the player goes behind it, it runs (and jumps) away.
    [Fact]
    public void CivilianRunsAwayFromThePlayer()
    {
        GameObject alien = Stage(7f);
        Prefabs.RegisterEnemy("Sprites/Humans/Civilian2", 10, typeof(EnemyAIRunaway));
        GameObject civilian = Spawn("Sprites/Humans/Civilian2", -4f);
        Host.RunSeconds(0.2f);
        alien.transform.position = civilian.transform.position + new Vector3(2f, 0f, 0f);
        Host.RunSeconds(0.3f);
        Assert.Equal(0f, Velocity(civilian).x, 2);

        // The player is now 1.5 to its left, so the civilian runs right.
        alien.transform.position = civilian.transform.position - new Vector3(1.5f, 0f, 0f);
        Assert.True(RunUntil(() => Velocity(civilian).x > 0f, 0.5f));
        Assert.Equal(5f, Velocity(civilian).x, 2);
        Assert.True(Velocity(civilian).y > 0f);
    }

    // A civilian stopped for the player on its right that finds an edge at its right foot jumps and runs away to the left.
    [Fact]
    public void CivilianAtAnEdgeRunsAwayFromThePlayer()
    {
        GameObject alien = Stage(7f);
        Prefabs.RegisterEnemy("Sprites/Humans/Civilian2", 10, typeof(EnemyAIRunaway));
        GameObject civilian = Spawn("Sprites/Humans/Civilian2", -4f);
        Host.RunSeconds(0.2f);
        alien.transform.position = civilian.transform.position + new Vector3(2f, 0f, 0f);
        Host.RunSeconds(0.3f);
        civilian.SendMessage("CCRightEdgeCheck");   // as CollisionControl2D sends it
        Assert.True(Velocity(civilian).y > 0f);
        Assert.Equal(-5f, Velocity(civilian).x, 2);
    }

    // A hit knocks the chaser back and it walks on after 0.3 s; on its death it stops and its AI is off.
    [Fact]
    public void KnockbackThenWalksOnAndDeathStopsTheAI()
    {
        Stage(null);
        Prefabs.RegisterEnemy("Enemies/Chaser", 20, typeof(EnemyAIChase), typeof(SwarmShoot));
        GameObject chaser = Spawn("Enemies/Chaser", 0f);
        Host.RunSeconds(0.2f);
        var bullet = new GameObject("Shot");
        // The shot is to the right of the chaser, so it is pushed left.
        bullet.transform.position = new Vector3(2f, 0.5f, 0f);
        chaser.GetComponent<SwarmShoot>().DoKnockback(bullet, chaser, 4f, 4f, 0.3f);
        Host.RunFrame();
        Assert.Equal(-4f, Velocity(chaser).x, 2);
        // 0.4 s is longer than the 0.3 s knockback.
        Host.RunSeconds(0.4f);
        Assert.Equal(5f, Velocity(chaser).x, 2);

        chaser.GetComponent<Entity>().TakeDamage(100, null, null);
        Host.RunFrame();
        Assert.False(chaser.GetComponent<EnemyAIChase>().enabled);
        Assert.True(chaser.GetComponent<AnimatorBase>().IsCurrentStateName("Death"));
        Assert.Equal(0f, Velocity(chaser).x, 2);
    }

    // A scout that sees the player (range 8) counts its warning down from 5 and then summons: its own list of soldiers
    // (made ready at its start, teleported in beside it), or, with no list, the room's enemies with scouts made soldiers.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ScoutCountsDownItsWarningAndSummonsSoldiers(bool ownList)
    {
        GameObject alien = Stage(5f);
        Prefabs.RegisterEnemy("Enemies/Soldier", 20, typeof(EnemyAIWalk), typeof(SoldierShoot));
        Prefabs.RegisterEnemy("Enemies/Scout", 10, typeof(EnemyAIScoutRun), typeof(EnemyScoutSpawn));
        var summons = ((GameObject)Resources.Load("Enemies/Scout")).GetComponent<EnemyScoutSpawn>();
        summons.Summoned = 2;
        if (ownList) summons.Enemies.Add("Enemies/Soldier");
        // Put first in the room's list so that, with no list of its own, the scout has a scout
        // entry to turn into a soldier.
        Room.Manager.EnemyList.Insert(0, new RoomManager.EnemySpawn(1f, "Enemies/Scout"));
        GameObject scout = Spawn("Enemies/Scout", -5f);
        TextMesh warning = scout.transform.Find("Warning").GetComponent<TextMesh>();
        Assert.True(RunUntil(() => warning.text == "4", 1.5f));
        // The count from 4 down lasts about 4 s; the warning must stay up that long and go within
        // 1.2 s after.
        Assert.False(RunUntil(() => !warning.gameObject.activeSelf, 3.9f));
        Assert.True(RunUntil(() => !warning.gameObject.activeSelf, 1.2f));
        Host.RunSeconds(1.5f);
        // Summoned soldiers may end up under GameStage or under the room, so both are searched.
        GameObject[] soldiers = GameObject.Find("GameStage").GetComponentsInChildren<EnemyAIWalk>().Concat(Room.GetComponentsInChildren<EnemyAIWalk>()).Select(ai => ai.gameObject).ToArray();
        Assert.Equal(2, soldiers.Length);
        Assert.All(soldiers, s => Assert.InRange(s.transform.position.x, -8f, 8f));
        if (!ownList) Assert.Equal("Enemies/Soldier", Room.Manager.EnemyList[0].path);
        Assert.True(alien != null);
    }

    // A dormant enemy is hidden and still until the player comes within its radius (on enter) or leaves it again (on exit);
    // then it teleports in, wakes and targets the player.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LateSpawnWakesWhenThePlayerComesOrGoes(bool onEnter)
    {
        GameObject alien = Stage(-7f);
        Prefabs.RegisterEnemy("Enemies/Soldier", 20, typeof(EnemyAIWalk), typeof(SoldierShoot), typeof(EnemyLateSpawn));
        ((GameObject)Resources.Load("Enemies/Soldier")).GetComponent<EnemyLateSpawn>().OnEnter = onEnter;
        GameObject soldier = Spawn("Enemies/Soldier", 3f);
        Host.RunSeconds(0.5f);
        Assert.False(soldier.GetComponent<SpriteRenderer>().enabled);
        Assert.False(soldier.GetComponent<EnemyAIWalk>().enabled);

        // x 0 is 3 from the soldier at x 3; going back to −7 leaves its radius again.
        alien.transform.position = new Vector3(0f, 0.5f, 0f);
        Host.RunSeconds(1.2f);
        Assert.Equal(onEnter, soldier.GetComponent<SpriteRenderer>().enabled);
        alien.transform.position = new Vector3(-7f, 0.5f, 0f);
        Host.RunSeconds(1.2f);
        Assert.True(soldier.GetComponent<SpriteRenderer>().enabled);
        Assert.True(soldier.GetComponent<EnemyAIWalk>().enabled);
        Assert.True(soldier.GetComponent<BoxCollider2D>().enabled);
    }

    // A room's wave spawns when the player is found in the room (on enter) or leaves its middle fifth (on exit): the
    // enemy rolled from the room list is teleported in as the room's child, with an off-screen pointer on it.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RoomWaveSpawnsOnEnteringOrLeavingWithItsPointer(bool onExit)
    {
        GameObject alien = Stage(0f);
        Prefabs.RegisterEnemy("Enemies/Soldier", 20, typeof(EnemyAIWalk), typeof(SoldierShoot));
        Host.RegisterAsset("UI/InGame/EnemyPointer", new GameObject("EnemyPointer", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(EnemyLocator)));
        RoomSpawnRuntime wave = Room.gameObject.AddComponent<RoomSpawnRuntime>();
        wave.SpawnOnEnter = !onExit;
        wave.SpawnOnExit = onExit;
        Host.RunSeconds(1f);
        Assert.Equal(onExit ? 0 : 1, Room.GetComponentsInChildren<EnemyAIWalk>().Length);

        // The middle fifth of the 20-wide room is x −2 to 2; x −6 is outside it.
        alien.transform.position = new Vector3(-6f, 0.5f, 0f);
        Host.RunSeconds(1f);
        EnemyAIWalk[] enemies = Room.GetComponentsInChildren<EnemyAIWalk>();
        Assert.Single(enemies);
        EnemyLocator pointer = GameObject.Find("Locators").GetComponentInChildren<EnemyLocator>();
        Assert.Same(enemies[0].gameObject, pointer.Target);
    }

    // A boss's vision cone (turning from 0°) locks on the player inside it: it summons enemies into its room, up to 2.
    [Fact]
    public void BossVisionLockSummonsEnemiesIntoItsRoom()
    {
        Stage(0f);
        Prefabs.RegisterEnemy("Enemies/Soldier", 20, typeof(EnemyAIWalk), typeof(SoldierShoot));
        var eye = new GameObject("BossEye", typeof(VisionMesh), typeof(BossVisionSpawn));
        eye.transform.SetParent(Room.transform);
        eye.transform.position = new Vector3(-4f, 0.5f, 0f);
        Host.RunSeconds(2f);
        Assert.Equal(2, Room.GetComponentsInChildren<EnemyAIWalk>().Length);
        Assert.Equal(2, Room.EnemyCount);
    }

    // An alarm as the room builds it (hovering: no gravity) at (x, 2.5), with its VisionMesh (range 8; its first look, at
    // its start, is along 0°, then the cone turns on from 250°) and its gun.
    static GameObject Alarm(string path, System.Type weapon, float x)
    {
        Prefabs.RegisterEnemy(path, 20, typeof(VisionMesh), weapon);
        ((GameObject)Resources.Load(path)).GetComponent<VisionMesh>().StartAngle = 250f;
        GameObject alarm = Spawn(path, x, 2.5f);
        // Turned off after spawning so the alarm hovers at y 2.5.
        alarm.GetComponent<CollisionControl2D>().setUseGravity(false);
        return alarm;
    }

    // An alarm whose cone locks on the player stepping in under it fires at it and hurts it: the laser straight, the drone
    // a shell lobbed up by its jump speed; 10 + 5 an AlarmLevel, its health + 3 for each 3 of LevelScale.
    [Theory]
    [InlineData("Enemies/AlarmLaser", typeof(AlarmLaserShoot))]
    [InlineData("Enemies/AlarmDrone", typeof(AlarmDroneShoot))]
    public void AlarmFiresAtThePlayerItLocksOnAndHurtsIt(string path, System.Type weapon)
    {
        GameManager gm = GameManager.Instance;
        gm.CurrentSector = 2;
        gm.CurrentLevel = 6;
        gm.AlarmLevel = 1;
        GameObject alien = Stage(-7f);
        GameObject alarm = Alarm(path, weapon, 0f);
        int before = Health(alien);
        Host.RunFrame();
        alien.transform.position = new Vector3(0f, 0.5f, 0f);

        Assert.True(RunUntil(() => Health(alien) < before, 4f));
        // 10 + 5 × AlarmLevel 1 = 15.
        Assert.Equal(before - 15, Health(alien));
        Assert.Equal(26, Health(alarm));
    }

    // A still cone looks over its arc (20°) centred on where it faces (90°): its rays end from 80° to 100°.
    [Fact]
    public void VisionConeSpansItsArcAroundItsFacing()
    {
        Stage(null);
        var eye = new GameObject("Eye", typeof(VisionMesh));
        eye.GetComponent<VisionMesh>().StartAngle = 90f;
        eye.GetComponent<VisionMesh>().Speed = 0f;
        eye.transform.position = new Vector3(0f, 1f, 0f);
        Host.RunFrames(2);
        // The first vertex is skipped: it is the cone's own point, not a ray's end.
        float[] angles = eye.transform.Find("Vision").GetComponent<MeshFilter>().mesh.vertices.Skip(1).Select(v => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg).ToArray();
        Assert.Equal(80f, angles.Min(), 1);
        Assert.Equal(100f, angles.Max(), 1);
    }

    // The cone locks on the player inside it (OnVisionLocked) and the gun fires, not before, though the player was in the
    // gun's own range (18); once the lock's 2 s are over, a player gone beyond the cone's range (8.5) is lost
    // (OnVisionLost) and the gun falls silent.
    [Fact]
    public void AlarmConeLocksOnThePlayerInsideAndLosesItWhenItLeaves()
    {
        GameObject alien = Stage(7f);
        Alarm("Enemies/AlarmLaser", typeof(AlarmLaserShoot), -4f);
        System.Func<bool> firing = () => GameObject.Find("GameStage").GetComponentsInChildren<Bullet>().Length > 0;
        // At x 7 the player is 11 from the alarm: within the gun's 18, yet with no lock there are
        // no shots.
        Assert.False(RunUntil(firing, 1f));
        alien.transform.position = new Vector3(-4f, 0.5f, 0f);
        Assert.True(RunUntil(firing, 1.5f));

        // 11 away is beyond the cone's 8.5.
        alien.transform.position = new Vector3(7f, 0.5f, 0f);
        Host.RunSeconds(6.5f);   // the lock's 2 s, then the shots on their way (4 s)
        Assert.False(RunUntil(firing, 3f));
    }
}
