using System.Linq;
using UnityEngine;
using Xunit;
using static Prefabs;

// The twelve aliens' weapons, each on the alien body GameManager.CreateAlien builds (aliens 6-11 list no weapon in their
// CharData: it is added as their Shoot script), on a stage as the game scene holds it: camera, AudioManager, GameStage,
// a room box and a floor (top y = 0); enemies are plain units standing on it.
public class WeaponTests : GameTest
{
    static void Stage()
    {
        PlayScene();
        Prefabs.RegisterAlien();
        Prefabs.RegisterBullet();
        Prefabs.RegisterDrops();
        Prefabs.RegisterWeaponArt();
        // The room spans x -20..20 and y -5..15; the floor is centred at -0.5 and 1 high, so its
        // top is y = 0 and units at y 0.5 stand on it.
        Box("Room", "Rooms", 0f, 5f, 40f, 20f);
        Box("Floor", "Obstacles", 0f, -0.5f, 40f, 1f);
    }

    // The party leader as the game spawns it at the checkpoint; aliens 6-11 get their weapon added.
    static ShootBase Alien(int index, System.Type type)
    {
        GameObject alien = Leader(index, new Vector3(0f, 0.5f, 0f));
        // Aliens 0-5 already carry their ShootBase; for 6-11 the given type is added.
        return alien.GetComponent<ShootBase>() ?? (ShootBase)alien.AddComponent(type);
    }

    static T Alien<T>(int index) where T : ShootBase { return (T)Alien(index, typeof(T)); }

    /// <summary>
    /// Enemies are found by the Enemy tag and the Enemies layer, so both must be set.
    /// </summary>
    static Entity Enemy(float x, int health, float y = 0.5f)
    {
        var unit = new GameObject("Soldier", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(BuffList));
        unit.tag = "Enemy";
        unit.layer = LayerMask.NameToLayer("Enemies");
        unit.transform.position = new Vector3(x, y, 0f);
        Entity entity = unit.AddComponent<Entity>();
        entity.health = health;
        entity.timeOut = -1f;
        return entity;
    }

    // runs frames until the unit is first hit (at most the given seconds); returns the damage of that frame
    static int FirstHit(Entity unit, float seconds = 3f)
    {
        int health = unit.GetHealth();
        // Stops on the first frame the health changes; with no hit within the time it returns 0.
        for (float t = 0f; t < seconds && unit.GetHealth() == health; t += Time.deltaTime) Host.RunFrame();
        return health - unit.GetHealth();
    }

    /// <summary>
    /// Counts only bullets under GameStage.
    /// </summary>
    static int Bullets() { return GameObject.Find("GameStage").GetComponentsInChildren<Bullet>().Length; }

    // Each alien with one level of its +2 damage and +3 health upgrades: its first shot reaches the soldier 2 units ahead and
    // does its Damage (base + 2). The blasts (EnergyGun +2 in the blast, Crystal) hit the soldier in the blast, then as the bullet.
    [Theory]
    [InlineData(0, typeof(EddieShoot), 3, 5, 6, 30)]
    [InlineData(1, typeof(AssaultRifleShoot), 3, 5, 4, 30)]
    [InlineData(2, typeof(MissilesShoot), 4, 5, 5, 30)]
    [InlineData(3, typeof(ShotgunShoot), 4, 5, 17, 35)]
    [InlineData(4, typeof(SniperShoot), 4, 5, 10, 30)]
    [InlineData(5, typeof(EnergyGunShoot), 4, 5, 12, 30)]
    [InlineData(6, typeof(CrystalShoot), 4, 5, 10, 30)]
    [InlineData(7, typeof(BuzzShoot), 4, 5, 6, 30)]
    [InlineData(8, typeof(GhostShoot), 4, 5, 6, 30)]
    [InlineData(9, typeof(RazorSlash), 4, 6, 6, 30)]
    [InlineData(10, typeof(FireShoot), 3, 5, 6, 30)]
    [InlineData(11, typeof(TronShoot), 3, 5, 6, 30)]
    public void WeaponShotReachesTheEnemyAndDealsItsUpgradedDamage(int index, System.Type type, int damageSlot, int healthSlot, int damage, int health)
    {
        Stage();
        // Upgrade slots differ per alien, hence the slot columns; the health upgrade adds 3, so
        // Lucy's 35 becomes 38.
        SaveManager.Instance.AddUpgradeForUnit(index, damageSlot);
        SaveManager.Instance.AddUpgradeForUnit(index, healthSlot);
        Entity soldier = Enemy(2f, 100);
        ShootBase gun = Alien(index, type);
        // One frame lets the new components start before the hit is timed.
        Host.RunFrame();
        Assert.Equal(damage, FirstHit(soldier));
        Assert.Equal(health + 3, gun.GetComponent<Entity>().GetHealth());
    }

    // Eddie's orb, after its hit, turns back home on Eddie (one more HP, homing 30) and is taken in when it reaches him.
    [Fact]
    public void EddieOrbReturnsToEddieAfterItsHit()
    {
        Stage();
        Entity soldier = Enemy(4f, 100);
        EddieShoot eddie = Alien<EddieShoot>(0);
        Host.RunFrame();
        Assert.Equal(4, FirstHit(soldier));
        Bullet orb = GameObject.Find("GameStage").GetComponentInChildren<Bullet>();
        Assert.Same(eddie.gameObject, orb.Target);
        Assert.Equal(30f, orb.Homing);
        Assert.Equal(1, orb.HP);

        // The orb must be gone within 0.3 s without hitting again: the soldier stays at 96.
        Host.RunSeconds(0.3f);
        Assert.True(orb == null);
        Assert.Equal(96, soldier.GetHealth());
    }

    // Buzz's bolt bounces from the unit it hit to another unit within 4 (8 with its second upgrade), here one behind Buzz.
    [Theory]
    [InlineData(-3f, false, 4)]
    [InlineData(-5.5f, false, 0)]
    [InlineData(-5.5f, true, 4)]
    public void BuzzBoltChainsToAnotherUnitInItsRadius(float x, bool upgrade, int damage)
    {
        Stage();
        if (upgrade) SaveManager.Instance.AddUpgradeForUnit(7, 1);
        // The second unit at -3 is inside the base radius; at -5.5 it is only inside the upgraded
        // one.
        Entity first = Enemy(2f, 100), second = Enemy(x, 100);
        Alien<BuzzShoot>(7);
        Host.RunFrame();
        Assert.Equal(4, FirstHit(first));
        Host.RunSeconds(0.6f);
        Assert.Equal(100 - damage, second.GetHealth());
    }

    // Tron's bolt goes through the unit it hits (4 HP) and bounces off the wall behind it: the bounce costs it one HP, frees
    // the units it hit and, with its third upgrade, adds 6 damage, so it hits the unit again on its way back (4 + 10).
    [Fact]
    public void TronBoltPiercesAndBouncesOffWalls()
    {
        Stage();
        SaveManager.Instance.AddUpgradeForUnit(11, 2);
        // A wall at x 2.5..3.5 and y 0..4, just behind the soldier raised to y 2.
        Box("Wall", "Obstacles", 3f, 2f, 1f, 4f);
        Entity soldier = Enemy(2f, 100, 2f);
        Alien<TronShoot>(11);
        Host.RunFrame();
        Assert.Equal(4, FirstHit(soldier));
        Bullet bolt = GameObject.Find("GameStage").GetComponentInChildren<Bullet>();
        // Hitting the soldier costs one of its 4 HP; the bounce takes it to 1 and its damage to 4
        // + 6 = 10.
        Assert.Equal(3, bolt.HP);
        Host.RunSeconds(0.2f);
        Assert.True(bolt.GetComponent<CollisionControl2D>().GetVelocity().x < 0f);
        Assert.Equal(10, bolt.Damage);
        Assert.Equal(1, bolt.HP);
        // 100 - 4 - 10.
        Assert.Equal(86, soldier.GetHealth());
    }

    // With the Interceptor the alien aims at an enemy bullet: Lucy's blast deflects it back at half damage; the Ghost's shot
    // deflects it at full damage only with its second upgrade, else shoots it down.
    [Theory]
    [InlineData(3, typeof(ShotgunShoot), false, 5)]
    [InlineData(8, typeof(GhostShoot), true, 10)]
    [InlineData(8, typeof(GhostShoot), false, 0)]
    public void InterceptedEnemyBulletIsDeflectedBackAtItsShooter(int index, System.Type type, bool upgrade, int damage)
    {
        Stage();
        if (upgrade) SaveManager.Instance.AddUpgradeForUnit(index, 1);
        Entity soldier = Enemy(9f, 20);
        ShootBase gun = Alien(index, type);
        gun.gameObject.AddComponent<InterceptorBuff>();
        Host.RunFrame();
        // An enemy bullet at 2.8, flying toward the alien at 0 with damage 10; Lucy halves it to
        // 5.
        var shot = (GameObject)Object.Instantiate(Resources.Load("Bullet"), new Vector3(2.8f, 0.5f, 0f), Quaternion.identity);
        shot.transform.SetParent(GameObject.Find("GameStage").transform);
        Bullet enemyBullet = shot.GetComponent<Bullet>();
        enemyBullet.Source = soldier.gameObject;
        enemyBullet.Damage = 10;
        enemyBullet.TimeOut = 5f;
        shot.GetComponent<CollisionControl2D>().setVelocityX(-4f);

        Host.RunSeconds(0.5f);
        // A shot-down bullet is destroyed, and only then is no deflection expected.
        Assert.Equal(damage == 0, shot == null);
        // The checks below would touch the destroyed bullet.
        if (damage == 0) return;
        Assert.Same(gun.gameObject, enemyBullet.Source);
        Assert.Same(soldier.gameObject, enemyBullet.Target);
        Assert.Equal(damage, enemyBullet.Damage);
        Assert.True(shot.GetComponent<CollisionControl2D>().GetVelocity().x > 0f);
    }

    // Lucy's blasts at the soldier deflect each enemy bullet they meet on their way, the second as the first.
    [Fact]
    public void ShotgunDeflectsEachEnemyBulletItsBlastsMeet()
    {
        Stage();
        Entity soldier = Enemy(2.5f, 100);
        ShootBase gun = Alien(3, typeof(ShotgunShoot));
        gun.gameObject.AddComponent<InterceptorBuff>();
        Host.RunFrame();
        // Both bullets lie still between Lucy at 0 and the soldier at 2.5, so her blasts meet them
        // in order.
        var shots = new[] { 1.2f, 1.8f }.Select(x => ((GameObject)Object.Instantiate(Resources.Load("Bullet"), new Vector3(x, 0.5f, 0f), Quaternion.identity)).GetComponent<Bullet>()).ToArray();
        foreach (Bullet shot in shots)
        {
            shot.transform.SetParent(GameObject.Find("GameStage").transform);
            shot.Source = soldier.gameObject;
            shot.TimeOut = 5f;
        }

        Host.RunSeconds(1.5f);
        Assert.All(shots, shot => Assert.Same(gun.gameObject, shot.Source));
    }

    // The sniper's round (5 HP) goes through the first unit into the one behind; the rifle's (1 HP) stops in the first.
    [Theory]
    [InlineData(4, typeof(SniperShoot), 8)]
    [InlineData(1, typeof(AssaultRifleShoot), 0)]
    public void PiercingRoundsGoThroughTheFirstUnit(int index, System.Type type, int damage)
    {
        Stage();
        Entity first = Enemy(2f, 100), second = Enemy(3.5f, 100);
        Alien(index, type);
        Host.RunFrame();
        // Only waits out the first hit; the ten frames after it let the round reach the unit at
        // 3.5.
        FirstHit(first);
        Host.RunFrames(10);
        Assert.Equal(100 - damage, second.GetHealth());
    }

    // The energy ball bursts on its hit (+2 damage): units within 2 of it take the burst, within 4 with the first upgrade.
    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 4)]
    public void EnergyBallBurstHitsUnitsInItsRadius(bool upgrade, int damage)
    {
        Stage();
        if (upgrade) SaveManager.Instance.AddUpgradeForUnit(5, 0);
        // The second unit is 3 from the first: outside the base radius of 2, inside the upgraded
        // 4.
        Entity first = Enemy(2f, 100), second = Enemy(5f, 100);
        Alien<EnergyGunShoot>(5);
        Host.RunFrame();
        Assert.Equal(8, FirstHit(first));
        Assert.Equal(100 - damage, second.GetHealth());
    }

    // The rifle fires one round a shot; its second and third upgrades add the rounds at +25 and -25 degrees.
    [Theory]
    [InlineData(0, 1)]
    [InlineData(2, 3)]
    public void RifleUpgradesAddSpreadRounds(int upgrades, int rounds)
    {
        Stage();
        // Upgrades 1 and 2 are added in order, as the game unlocks them.
        for (int i = 1; i <= upgrades; i++) SaveManager.Instance.AddUpgradeForUnit(1, i);
        Enemy(2f, 100);
        Alien<AssaultRifleShoot>(1);
        // Up to 60 frames for the first shot, counted on the frame its rounds appear.
        for (int i = 0; i < 60 && Bullets() == 0; i++) Host.RunFrame();
        Assert.Equal(rounds, Bullets());
    }

    // With its third upgrade Lucy charges on a double jump and slams on landing: every enemy within 3 takes her damage, a riot
    // soldier's too: its shield blocks the bullets from its front, and a slam has no bullet.
    [Theory]
    [InlineData(true, 15)]
    [InlineData(false, 0)]
    public void ShotgunDoubleJumpSlamsEnemiesAroundOnLanding(bool upgrade, int damage)
    {
        Stage();
        if (upgrade) SaveManager.Instance.AddUpgradeForUnit(3, 2);
        Entity soldier = Enemy(-2f, 100);   // behind her: out of her arc
        soldier.GetComponent<SpriteRenderer>().flipX = true;   // facing away, its shield too
        soldier.gameObject.AddComponent<SoldierShoot>();
        soldier.gameObject.AddComponent<RiotShield>();
        ShotgunShoot lucy = Alien<ShotgunShoot>(3);
        Host.RunFrame();
        // The double jump is delivered the way the game sends it.
        lucy.gameObject.SendMessage("OnDoubleJump");
        Host.RunFrames(3);
        Assert.Equal(100 - damage, soldier.GetHealth());
        // The slam object exists only with the upgrade.
        Assert.Equal(upgrade, GameObject.Find("GameStage").transform.Find("LucySlam") != null);
    }
}
