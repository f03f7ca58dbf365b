using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Units, damage, bullets, the weapons' core and buffs, on a stage as the game scene holds it: "Main Camera" (CameraTarget),
// an AudioManager, "GameStage" and a room box under the units (a unit outside every room takes lethal damage).
public class CombatTests : GameTest
{
    /// <summary>
    /// The room box is 40 by 20 at the origin, covering x -20 to 20 and y -10 to 10; a unit at x 30
    /// is outside it.
    /// </summary>
    static void Stage()
    {
        Prefabs.RegisterBullet();
        Prefabs.RegisterDrops();
        Prefabs.PlayScene();
        var room = new GameObject("Room", typeof(BoxCollider2D));
        room.layer = LayerMask.NameToLayer("Rooms");
        room.GetComponent<BoxCollider2D>().size = new Vector2(40f, 20f);
    }

    // A unit as its prefab holds it: a sprite and a box on its side's layer, Entity (with CollisionControl2D), BuffList.
    static Entity Unit(string tag, float x, int health, int shield = 0)
    {
        var unit = new GameObject(tag == "Player" ? "Lucy" : "Soldier", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(BuffList));
        unit.tag = tag;
        unit.layer = LayerMask.NameToLayer(tag == "Player" ? "Players" : "Enemies");
        unit.transform.position = new Vector3(x, 0f, 0f);
        Entity entity = unit.AddComponent<Entity>();
        entity.health = health;
        entity.shield = shield;
        // -1 leaves the unit untimed; the timeout test sets a positive value to make it despawn.
        entity.timeOut = -1f;
        return entity;
    }

    // Lucy, the shotgun alien (ShotgunShoot: 15 damage, range 3, bursts of 3 every 0.6 s, 1 s cooldown), with the art it loads.
    static ShotgunShoot Lucy()
    {
        Host.RegisterAsset("Atlases/Projectiles", new Atlas { Items = new Object[] { new Sprite("projectile_tank", new Vector2(0.5f, 0.3f)) } });
        Host.RegisterAsset("Particles/LucyBlast", new GameObject("LucyBlast", typeof(ParticleSystem)));
        Host.RegisterAsset("YellowExplosion", new GameObject("YellowExplosion", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        return Unit("Player", 0f, 30).gameObject.AddComponent<ShotgunShoot>();
    }

    static GameObject Wall(string name, string layer, float x, System.Type component)
    {
        var wall = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D), component);
        wall.layer = LayerMask.NameToLayer(layer);
        wall.transform.position = new Vector3(x, 0f, 0f);
        wall.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 2f);
        return wall;
    }

    static System.Collections.Generic.IEnumerable<Transform> Children(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(t.GetChild);
    }

    static GameObject StageChild(string name)
    {
        return GameObject.Find("GameStage").GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    [Fact]
    public void DamageTakesShieldFirstThenHealthAndBothRegenerate()
    {
        Stage();
        Entity soldier = Unit("Enemy", 0f, 20, 5);
        soldier.shield_regen = 2;
        soldier.health_regen = 3;
        Host.RunFrame();

        soldier.TakeDamage(3, null, null);
        Assert.Equal(2, soldier.GetShield());
        Assert.Equal(20, soldier.GetHealth());
        // Six damage: the shield's remaining 2 absorb part, and the other 4 take health from 20 to
        // 16.
        soldier.TakeDamage(6, null, null);
        Assert.Equal(0, soldier.GetShield());
        Assert.Equal(16, soldier.GetHealth());
        // The private field must hold health masked, never the plain value.
        Assert.NotEqual(16, (int)typeof(Entity).GetField("_curHealthMasked", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(soldier));
        Transform bar = soldier.transform.Find("EntityLife");
        Assert.Equal("16", bar.Find("HP").GetComponent<TextMesh>().text);
        Assert.False(bar.Find("SH").gameObject.activeSelf);
        Assert.NotNull(soldier.GetComponent<FlashSprite>());
        Assert.Equal("Sprites-Fill", soldier.GetComponent<SpriteRenderer>().material.name);

        Host.RunSeconds(0.33f);  // half of the hit's 0.66 s: the tint is half faded
        Assert.Equal(0.47f, soldier.GetComponent<SpriteRenderer>().material.GetColor("_Tint").a, 2);
        Host.RunSeconds(0.77f);  // a second: the shield regenerates first
        Assert.Equal(2, soldier.GetShield());
        Assert.Equal(16, soldier.GetHealth());
        Assert.Null(soldier.GetComponent<FlashSprite>());
        Assert.Null(soldier.GetComponent<FillSpriteColor>());
        Assert.Equal(0f, soldier.GetComponent<SpriteRenderer>().material.GetColor("_Tint").a, 4);   // the tint faded out
        Assert.True(soldier.GetComponent<SpriteRenderer>().enabled);

        Host.RunSeconds(3f);     // a second each: shield 4, full at 5, then the health
        Assert.Equal(5, soldier.GetShield());
        // Health only starts regenerating once the shield is full, so it gains one 3-point tick.
        Assert.Equal(19, soldier.GetHealth());
        Assert.Equal("5", bar.Find("SH").GetComponent<TextMesh>().text);
        Assert.True(bar.Find("SH").gameObject.activeSelf);
    }

    // A buff's regeneration (2 health and 3 shield a second) adds up over the frames.
    [Fact]
    public void BuffRegenerationAddsUpOverTheFrames()
    {
        Stage();
        Entity soldier = Unit("Enemy", 0f, 20, 10);
        Host.RunFrame();
        // Fifteen damage on shield 10 and health 20 leaves shield 0 and health 15.
        soldier.TakeDamage(15, null, null);
        var buff = new BuffBase();
        buff.AddHealth(2f);
        buff.AddShield(3f);
        buff.Apply(soldier.gameObject, soldier.gameObject, 5f);
        Host.RunSeconds(2.1f);
        // Two ticks in 2.1 s: health 15 + 2 × 2 = 19 and shield 0 + 2 × 3 = 6.
        Assert.Equal(19, soldier.GetHealth());
        Assert.Equal(6, soldier.GetShield());
    }

    [Theory]
    [InlineData(2f, false, 1)]    // facing right, hit from the right: the riot shield takes it
    [InlineData(-2f, false, 8)]   // hit from behind
    [InlineData(-2f, true, 1)]    // facing left, hit from the left
    public void RiotShieldTurnsFrontalHitsIntoOneDamage(float bulletX, bool flip, int damage)
    {
        Stage();
        Entity soldier = Unit("Enemy", 0f, 20);
        soldier.gameObject.AddComponent<SoldierShoot>();
        soldier.gameObject.AddComponent<RiotShield>();
        soldier.GetComponent<SpriteRenderer>().flipX = flip;
        Entity lucy = Unit("Player", -5f, 30);
        Host.RunFrame();

        // The bullet's side of the soldier decides whether the riot shield faces the hit; the 8
        // damage becomes 1 from the front.
        var bullet = (GameObject)Object.Instantiate(Resources.Load("Bullet"), new Vector3(bulletX, 0f, 0f), Quaternion.identity);
        soldier.TakeDamage(8, bullet.GetComponent<Bullet>(), lucy.gameObject);
        Assert.Equal(20 - damage, soldier.GetHealth());
    }

    [Theory]
    [InlineData(1, "Coins(Clone)", 2, 2)]      // a roll of 0.29 misses C: coins (GameManager.CoinSpawnRate), N grows
    [InlineData(17, "PowerUp(Clone)", 1, 1)]   // after 16 misses the chance is 17 C: a power-up, N starts over
    public void EnemyDeathCountsAnEliminationAndDropsPowerUpOrCoins(int n, string drop, int drops, int nextN)
    {
        Stage();
        FieldInfo prdN = typeof(Entity).GetField("PRD_N", BindingFlags.NonPublic | BindingFlags.Static);
        // PRD_N is static and outlives a test, so each case sets it before the kill.
        prdN.SetValue(null, n);
        Entity soldier = Unit("Enemy", 2f, 10);
        Entity lucy = Unit("Player", -5f, 30);
        Host.RunFrame();

        Host.Seed(3);   // the roll: 0.29
        soldier.TakeDamage(12, null, lucy.gameObject);
        Assert.True(soldier.IsDead());
        Assert.Equal(1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_ELIMINATE].progress);
        Assert.NotNull(soldier.transform.Find("Disintegrate(Clone)"));
        // Two coin drops appear directly under GameStage.
        Assert.Equal(drops, Children(GameObject.Find("GameStage").transform).Count(t => t.name == drop));
        Assert.Equal(nextN, (int)prdN.GetValue(null));

        Host.RunSeconds(1f);
        // A second after death Unity has destroyed the soldier, which only Unity's == null
        // detects.
        Assert.True(soldier == null);
        if (drop == "PowerUp(Clone)")
        {
            TextMesh text = StageChild("FloatingText(Clone)").GetComponent<TextMesh>();
            Assert.False(string.IsNullOrEmpty(text.text));
            // The power-up's text has floated up past y 1.9 by then.
            Assert.True(text.transform.localPosition.y > 1.9f);
        }
    }

    [Theory]
    [InlineData(30f, -1f, true)]    // outside every room: lethal damage
    [InlineData(0f, 0.5f, false)]   // a timed unit runs out and despawns
    public void UnitOutsideEveryRoomOrOutOfTimeIsRemoved(float x, float timeOut, bool lethal)
    {
        Stage();
        Entity soldier = Unit("Enemy", x, 10);
        soldier.timeOut = timeOut;
        // At 0.3 s the unit outside the room is dead, but a 0.5 s timeout has not yet run out.
        Host.RunSeconds(0.3f);
        Assert.Equal(lethal, soldier.IsDead());
        Assert.Equal(lethal, soldier.GetHealth() <= 0);

        // At 0.7 s both units are dead, and by 1.3 s both are destroyed.
        Host.RunSeconds(0.4f);
        Assert.True(soldier.IsDead());
        Host.RunSeconds(0.6f);
        Assert.True(soldier == null);
    }

    [Fact]
    public void WeaponFindsTargetFiresBurstsAndItsBulletsHit()
    {
        Stage();
        Entity soldier = Unit("Enemy", 2f, 100);
        ShotgunShoot gun = Lucy();
        Host.RunSeconds(0.3f);   // first shot: 0.16 s after the target is found, then the blast flies into the soldier
        // One blast does 15 damage: 100 - 15 = 85.
        Assert.Equal(85, soldier.GetHealth());
        Assert.NotNull(soldier.GetComponentInChildren<ReticleAnimations>());
        Assert.NotNull(StageChild("BulletDestroyParticle"));
        Assert.NotNull(StageChild("LucyShadow"));
        Assert.Null(StageChild("Bullet(Clone)"));
        Transform ammo = gun.transform.Find("CooldownBar").Find("Ammo");
        // One of the burst's three shots is spent, so two ammo pips stay lit.
        Assert.Equal(2, Children(ammo).Count(pip => pip.gameObject.activeSelf));

        Host.RunSeconds(1.3f);   // the burst of 3 (0.6 s apart) is out: the cooldown bar fills
        // Three blasts of 15 leave 100 - 45 = 55.
        Assert.Equal(55, soldier.GetHealth());
        Assert.Equal(0, Children(ammo).Count(pip => pip.gameObject.activeSelf));
        float fill = gun.transform.Find("CooldownBar").Find("Anchor_S").localScale.x;
        // The 1 s cooldown is partly done, so the bar fill is between 0.1 and 0.5.
        Assert.InRange(fill, 0.1f, 0.5f);

        Host.RunSeconds(1f);     // cooled down: the next burst
        // A fourth blast: 55 - 15 = 40.
        Assert.Equal(40, soldier.GetHealth());
    }

    // A weapon on an alien that already holds a CooldownBar shows its ammo on that bar.
    [Fact]
    public void WeaponTakesTheCooldownBarTheAlienAlreadyHolds()
    {
        Stage();
        Entity soldier = Unit("Enemy", 2f, 100);
        ShotgunShoot gun = Lucy();
        var bar = (GameObject)Object.Instantiate(Resources.Load("Sprites/Lifebar/Lifebar"));
        bar.name = "CooldownBar";
        bar.transform.SetParent(gun.transform);
        Host.RunSeconds(0.3f);
        Assert.Equal(85, soldier.GetHealth());
        Assert.Equal(2, Children(bar.transform.Find("Ammo")).Count(pip => pip.gameObject.activeSelf));
    }

    [Theory]
    [InlineData(4f, false, false, false)]    // out of range
    [InlineData(-2f, false, false, false)]   // behind, outside the arc
    [InlineData(-2f, true, false, true)]     // behind, but the alien faces left
    [InlineData(2.5f, false, true, false)]   // behind cover
    public void WeaponShootsOnlyTargetsInRangeArcAndSight(float x, bool flip, bool cover, bool hit)
    {
        Stage();
        Entity soldier = Unit("Enemy", x, 100);
        ShotgunShoot gun = Lucy();
        gun.GetComponent<SpriteRenderer>().flipX = flip;
        // The cover at x 1.5 stands between the alien at 0 and the soldier at 2.5.
        if (cover) Wall("Cover", "Cover", 1.5f, typeof(CoverPlayer));
        Host.RunSeconds(0.5f);
        // In 0.5 s at most the first blast lands: 85 when hit, 100 otherwise.
        Assert.Equal(hit ? 85 : 100, soldier.GetHealth());
    }

    [Fact]
    public void BulletHitsCoverAndDestructiblesOnItsWayThenTimesOut()
    {
        Stage();
        Lucy();
        Entity soldier = Unit("Enemy", 2.5f, 100);
        Host.RunFrames(2);                                         // the target is found and the shot is on its way
        soldier.transform.position = new Vector3(2.5f, 8f, 0f);  // ... and the soldier jumps out of it
        // Cover and crate are placed after the shot is fired, in its path at x 1.3 and 1.9.
        GameObject cover = Wall("Cover", "Cover", 1.3f, typeof(CoverPlayer));
        GameObject crate = Wall("Crate", "Destructibles", 1.9f, typeof(DestructibleLife));

        Host.RunSeconds(0.5f);
        Assert.Equal(4, cover.GetComponent<CoverPlayer>().Health);    // Lucy's blast goes through cover (OnCoverHit)
        Assert.Equal(3, crate.GetComponent<DestructibleLife>().Health);
        Assert.NotNull(crate.GetComponent<FillSpriteColor>());
        Assert.Null(StageChild("Bullet(Clone)"));
        Assert.NotNull(StageChild("LucyShadow"));                       // OnBulletTimeout
        Assert.Equal(100, soldier.GetHealth());
    }

    [Theory]
    [InlineData(true, 85)]
    [InlineData(false, 100)]
    public void SeekerBulletsHomeOnATargetThatMoved(bool seeker, int health)
    {
        Stage();
        Entity soldier = Unit("Enemy", 2f, 100);
        ShotgunShoot gun = Lucy();
        if (seeker) gun.gameObject.AddComponent<SeekerBuff>();
        Host.RunFrames(2);                                         // the shot is on its way, straight ahead
        // Rising 0.6 moves the soldier out of the shot's straight line, so only a homing shot
        // still hits.
        soldier.transform.position = new Vector3(2f, 0.6f, 0f);   // the soldier steps up out of its line
        Host.RunSeconds(0.4f);
        Assert.Equal(health, soldier.GetHealth());
    }

    // A bullet flying up turns its sprite's up SpriteAngle degrees off its way: at 0 along it, at -90 the sprite's right.
    [Theory]
    [InlineData(0f, 0f)]
    [InlineData(-90f, 90f)]
    public void BulletTurnsItsSpriteToItsWay(float spriteAngle, float z)
    {
        Stage();
        var shot = (GameObject)Object.Instantiate(Resources.Load("Bullet"), Vector3.zero, Quaternion.identity);
        shot.GetComponent<Bullet>().SpriteAngle = spriteAngle;
        shot.GetComponent<Bullet>().TimeOut = 1f;
        shot.GetComponent<CollisionControl2D>().setVelocityY(4f);
        Host.RunFrames(3);
        Assert.Equal(z, shot.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void TimedBuffsChangeTheWeaponThenRunOut()
    {
        Stage();
        ShotgunShoot gun = Lucy();
        gun.gameObject.AddComponent<RapidFireBuff>();
        gun.gameObject.AddComponent<SeekerBuff>().Duration = 5f;
        gun.gameObject.AddComponent<InterceptorBuff>();
        Host.RunFrame();
        // Rapid fire halves both the 0.6 s fire rate and the 1 s cooldown.
        Assert.Equal(0.3f, gun.TotalFireRate(), 4);
        Assert.Equal(0.5f, gun.TotalCooldown(), 4);
        Assert.Equal(3f, gun.BulletHoming);
        Assert.True(gun.BulletIntercept && gun.BulletDeflect);

        // Seeker's 5 s runs out first, while rapid fire still holds the fire rate at 0.3.
        Host.RunSeconds(5.1f);
        Assert.Equal(0f, gun.BulletHoming);
        Assert.Null(gun.GetComponent<SeekerBuff>());
        Assert.Equal(0.3f, gun.TotalFireRate(), 4);

        // By 10.1 s the other buffs have run out too, and the weapon is back to 0.6 and 1.
        Host.RunSeconds(5f);
        Assert.Equal(0.6f, gun.TotalFireRate(), 4);
        Assert.Equal(1f, gun.TotalCooldown(), 4);
        Assert.False(gun.BulletIntercept || gun.BulletDeflect);
        Assert.Empty(gun.GetComponent<BuffList>()._list);
        Assert.Null(gun.GetComponent<RapidFireBuff>());
    }

    [Fact]
    public void BossForceFieldRegeneratesTheShieldForItsDuration()
    {
        Stage();
        Host.RegisterAsset("Enemies/Bosses/ForcefieldSprite", new GameObject("ForcefieldSprite", typeof(SpriteRenderer)));
        Entity boss = Unit("Enemy", 0f, 50, 20);
        BossForceField field = boss.gameObject.AddComponent<BossForceField>();
        Host.RunFrame();
        // Fifteen damage on a 20 shield leaves 5, which the activated field must restore to 20
        // within a frame.
        boss.TakeDamage(15, null, null);
        field.Activate(true);
        Host.RunFrame();
        Assert.Equal(20, boss.GetShield());
        Assert.True(boss.transform.Find("ForcefieldSprite(Clone)").gameObject.activeSelf);

        // After 20 s the field is over, so the next 15 damage leaves the shield at 5 with no
        // regeneration.
        Host.RunSeconds(20f);
        boss.TakeDamage(15, null, null);
        Host.RunFrame();
        Assert.Equal(5, boss.GetShield());
        Assert.False(boss.transform.Find("ForcefieldSprite(Clone)").gameObject.activeSelf);
    }

    [Fact]
    public void PlayerHitFlashesTheAlienAndShakesTheCameraRed()
    {
        Stage();
        Entity lucy = Unit("Player", 0f, 30);
        AnimatorBase rig = lucy.gameObject.AddComponent<AnimatorBase>();
        rig.SprRenderer = lucy.GetComponent<SpriteRenderer>();
        CameraTarget cam = GameObject.Find("Main Camera").GetComponent<CameraTarget>();
        Host.RunFrame();

        lucy.TakeDamage(5, null, null);
        // A hit on the player tints the alien's renderer pure red and flashes the camera at half
        // alpha.
        Assert.Equal(new Color(1f, 0f, 0f, 1f), rig.SprRenderer.color);
        Assert.Equal(0.5f, cam.FlashColor.a);
        Assert.NotNull(lucy.GetComponent<FlashSprite>());
        Host.RunFrame();
        // One frame later the camera shakes away from the origin; by 0.4 s it is back.
        Assert.NotEqual(Vector3.zero, cam.transform.position);

        Host.RunSeconds(0.4f);
        Assert.Equal(0f, cam.FlashColor.a);
        Assert.Equal(Vector3.zero, cam.transform.position);
        Assert.Null(lucy.GetComponent<FlashSprite>());
        Assert.True(rig.SprRenderer.enabled);
        Host.RunSeconds(3f);
        // Three seconds later the tint is back to white.
        Assert.Equal(Color.white, rig.SprRenderer.color);
    }
}
