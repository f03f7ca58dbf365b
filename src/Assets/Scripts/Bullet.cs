/*
 * Moves a projectile each physics step. It turns its velocity toward Target by at most Homing
 * radians per second, then sweeps its box along the step's movement for cover, destructibles and
 * units, plus bullets when Intercept is set. It removes itself when its HP or TimeOut runs out.
 * The ShootBase given by SourceShoot hears of each bounce, hit, timeout and shot-down, and may
 * change HP or TimeOut before the bullet checks whether to go. _hits keeps each object already
 * hit, so it is hit only once until RefreshTargets clears it.
 */
using System.Collections.Generic;
using UnityEngine;

// Projectile of the "Bullet" prefab: flies with its CollisionControl2D, homes, hits and reports to the weapon that shot it
public class Bullet : MonoBehaviour
{
    public GameObject Source;
    public GameObject Target;
    public int Damage;
    /// <summary>
    /// Each unit or bullet hit costs 1; the bullet is removed at 0 or below unless the weapon
    /// raises it again first.
    /// </summary>
    public int HP = 1;
    public float Homing;
    /// <summary>
    /// Seconds left before the timeout, counted down in FixedUpdate.
    /// </summary>
    public float TimeOut;
    public bool Intercept;
    public Object Explosion;
    public AudioClip SfxExplode;
    // degrees between the direction of travel and the sprite's up
    public float SpriteAngle;

    public Animator Anim;
    public SpriteRenderer SprRenderer;
    public ParticleSystem ParticleSmoke;
    public ParticleSystem ParticleTrail;

    /// <summary>
    /// The box is shrunk by this much on every side before the overlap test, so colliders that only
    /// touch its edge are not counted.
    /// </summary>
    private const float _skinWidth = 0.015f;

    private ShootBase _sourceShoot;
    private CollisionControl2D _cc;
    private BoxCollider2D _box;
    private int _targetMask;
    /// <summary>
    /// Objects skipped by checkHits, so an overlap that lasts several steps counts as one hit.
    /// </summary>
    private List<GameObject> _hits = new List<GameObject>();
    private bool _detached = false;
    private bool _dead = false;

    void Awake()
    {
        SprRenderer = GetComponent<SpriteRenderer>();
        Anim = GetComponent<Animator>();
        ParticleSmoke = transform.Find("Smoke").GetComponent<ParticleSystem>();
        ParticleTrail = transform.Find("Trail").GetComponent<ParticleSystem>();
        _cc = GetComponent<CollisionControl2D>();
        _box = GetComponent<BoxCollider2D>();
    }

    void Start()
    {
        // Start runs after the code that instantiated the bullet has returned, so a Source set
        // right after Instantiate is used here.
        InitSource();
    }

    public void SourceShoot(ShootBase shoot)
    {
        _sourceShoot = shoot;
    }

    // the side of the shooter decides what this bullet hits
    public void InitSource()
    {
        // With no Source, no unit layers are added. checkHits still tests cover and destructibles,
        // and bullets when Intercept is set, but a unit is never hit because the valid-target
        // check needs Source.
        _targetMask = Source != null ? Source.getTargetMask() : 0;
    }

    // CollisionControl2D's wall bounce: the weapon decides what it does to the bullet
    void CCBounceCheck()
    {
        if (_sourceShoot != null)
        {
            _sourceShoot.OnBulletBounce(this);
        }
    }

    public void CancelHoming()
    {
        Homing = 0;
    }

    // forget the units already hit (all of them when null) so they can be hit again
    public void RefreshTargets(GameObject target)
    {
        if (target == null)
        {
            _hits.Clear();
        }
        else
        {
            _hits.Remove(target);
        }
    }

    // leave smoke and trail behind to fade out
    public void DetachParticle()
    {
        // The early return makes this run at most once, so remove after an earlier detach does not
        // reparent the systems again.
        if (_detached)
        {
            return;
        }
        _detached = true;
        foreach (ParticleSystem ps in new ParticleSystem[] { ParticleSmoke, ParticleTrail })
        {
            // World position is kept, so the particles stay where the bullet was. Each system is
            // destroyed after its start lifetime, which lets the particles already emitted finish.
            ps.transform.SetParent(transform.parent, true);
            ps.Stop();
            Destroy(ps.gameObject, ps.startLifetime);
        }
    }

    void FixedUpdate()
    {
        if (_dead)
        {
            return;
        }
        steer();
        checkHits();
        // A hit in checkHits may have removed the bullet, so the timeout is not counted for it.
        if (_dead)
        {
            return;
        }

        TimeOut -= Time.fixedDeltaTime;
        if (TimeOut <= 0)
        {
            if (_sourceShoot != null)
            {
                _sourceShoot.OnBulletTimeout(this);
            }
            // Checked again because OnBulletTimeout may have raised TimeOut to keep the bullet
            // flying.
            if (TimeOut <= 0)
            {
                remove();
            }
        }
    }

    private void steer()
    {
        Vector3 velocity = _cc.GetVelocity();
        float angle = Mathf.Atan2(velocity.y, velocity.x);
        if (Homing > 0 && Target != null)
        {
            Vector3 to = Target.transform.position + (Vector3)Target.getSpriteOffset() - transform.position;
            // Signed angle from the velocity to the target direction, taken from their cross and
            // dot products; positive turns counterclockwise. E.g. velocity (1,0) and direction
            // (0,1) give atan2(1,0) = pi/2.
            float turn = Mathf.Atan2(velocity.x * to.y - velocity.y * to.x, velocity.x * to.x + velocity.y * to.y);
            // The turn is clamped to Homing times the step. With Homing 3 and a 0.02 s step, the
            // bullet turns at most 0.06 rad, and its speed is kept.
            angle += Mathf.Clamp(turn, -Homing * Time.fixedDeltaTime, Homing * Time.fixedDeltaTime);
            float speed = velocity.magnitude;
            _cc.setVelocityX(Mathf.Cos(angle) * speed);
            _cc.setVelocityY(Mathf.Sin(angle) * speed);
        }
        // At zero velocity the angle would be atan2(0,0) = 0, so the sprite keeps its last
        // rotation instead of snapping.
        if (velocity.x != 0 || velocity.y != 0)
        {
            // Points the sprite's up along the travel, less SpriteAngle. E.g. travel to the right
            // (0 degrees) with SpriteAngle 0 gives -90, which turns up to right.
            transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg - 90 - SpriteAngle);
        }
    }

    // what the box touches now or on its way through this step
    private void checkHits()
    {
        int coverLayer = LayerMask.NameToLayer("Cover");
        int destLayer = LayerMask.NameToLayer("Destructibles");
        // Cover and Destructibles are always tested, on top of the shooter's target layers.
        int mask = _targetMask | (1 << coverLayer) | (1 << destLayer);
        if (Intercept)
        {
            mask |= 1 << LayerMask.NameToLayer("Bullets");
        }

        Bounds bounds = _box.bounds;
        bounds.Expand(-_skinWidth * 2);
        Vector3 step = _cc.GetVelocity() * Time.fixedDeltaTime;
        // The area spans the box at its current and next positions, so a fast bullet finds
        // colliders it would pass within one step. E.g. min.x 1 with step.x -0.5 gives 0.5.
        Vector2 min = new Vector2(Mathf.Min(bounds.min.x, bounds.min.x + step.x), Mathf.Min(bounds.min.y, bounds.min.y + step.y));
        Vector2 max = new Vector2(Mathf.Max(bounds.max.x, bounds.max.x + step.x), Mathf.Max(bounds.max.y, bounds.max.y + step.y));

        foreach (Collider2D c in Physics2D.OverlapAreaAll(min, max, mask))
        {
            // A hit earlier in this loop may have removed the bullet; the colliders after it are
            // then not handled.
            if (_dead)
            {
                return;
            }
            GameObject other = c.gameObject;
            if (other == gameObject || _hits.Contains(other))
            {
                continue;
            }

            if (other.layer == coverLayer)
            {
                hitCover(other);
            }
            else if (other.layer == destLayer)
            {
                // Only destructibles with DestructibleLife take a hit; other objects on that layer
                // are ignored and not added to _hits.
                if (other.GetComponent<DestructibleLife>() != null)
                {
                    hitDestructible(other);
                }
            }
            else if (Source != null && Source.isValidTarget(c, Intercept))
            {
                Bullet bullet = other.GetComponent<Bullet>();
                if (bullet != null)
                {
                    // A bullet already removed this step is not hit again.
                    if (!bullet._dead)
                    {
                        hitBullet(bullet);
                    }
                }
                else if (other.GetComponent<Entity>() != null)
                {
                    hitUnit(other);
                }
            }
        }
    }

    private void hitUnit(GameObject unit)
    {
        _hits.Add(unit);
        HP -= 1;
        explode();
        AudioManager.Instance.PlayOneShot(SfxExplode, 0.3f);
        // HP is lowered before OnUnitHit, so the weapon can restore it. Damage is dealt before
        // removal is checked.
        if (_sourceShoot != null)
        {
            _sourceShoot.OnUnitHit(this, unit);
        }
        unit.GetComponent<Entity>().TakeDamage(Damage, this, Source);
        if (HP <= 0)
        {
            remove();
        }
    }

    private void hitBullet(Bullet bullet)
    {
        _hits.Add(bullet.gameObject);
        HP -= 1;
        if (_sourceShoot != null)
        {
            _sourceShoot.OnBulletHit(this, bullet.gameObject);
        }
        // Both bullets lose one HP; the other one is shot down before this one.
        bullet.HP -= 1;
        if (bullet.HP <= 0)
        {
            bullet.shotDown();
        }
        if (HP <= 0)
        {
            shotDown();
        }
    }

    private void hitCover(GameObject cover)
    {
        _hits.Add(cover);
        cover.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
        explode();
        if (_sourceShoot != null)
        {
            _sourceShoot.OnCoverHit(this, cover);
        }
        else
        {
            HP = 0;
        }
        if (HP <= 0)
        {
            remove();
        }
    }

    private void hitDestructible(GameObject dest)
    {
        _hits.Add(dest);
        dest.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
        if (_sourceShoot != null)
        {
            _sourceShoot.OnDestHit(this, dest);
        }
        // A destructible costs no HP by itself; only OnDestHit can bring it to 0.
        if (HP <= 0)
        {
            remove();
        }
    }

    // out of HP from another bullet: the weapon may still keep it (HP back above 0)
    private void shotDown()
    {
        if (_sourceShoot != null)
        {
            _sourceShoot.OnBulletDestroyed(this);
        }
        if (HP <= 0)
        {
            remove();
        }
    }

    private void explode()
    {
        if (Explosion == null)
        {
            return;
        }
        GameObject particle = (GameObject)Instantiate(Explosion, transform.position, transform.rotation);
        particle.transform.SetParent(transform.parent);
        particle.name = "BulletDestroyParticle";
        ParticleSystem ps = particle.GetComponent<ParticleSystem>();
        // The weapon can change the impact particles before they play.
        if (_sourceShoot != null)
        {
            _sourceShoot.ModifyImpact(ps);
        }
        ps.Play();
        // ParticleAutoDestroy removes the explosion once its systems stop playing.
        particle.AddComponent<ParticleAutoDestroy>();
    }

    private void remove()
    {
        // Destroy takes effect only at the end of the frame, so _dead is what makes the rest of
        // this step, and other bullets, treat this one as gone.
        _dead = true;
        DetachParticle();
        Destroy(gameObject);
    }
}
