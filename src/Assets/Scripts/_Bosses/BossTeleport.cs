/*
 * Counts hits on a boss, and on the _hitMax-th hit makes it vanish for three seconds. Its entity,
 * movement, shooters, vision and collider are disabled while it flashes, and a teleport effect
 * marks a random spot in the parent room. The teleport coroutine then re-enables everything and
 * moves the boss to that spot. On death it scatters ten temporary coins and counts one boss kill.
 */
using UnityEngine;

/// <summary>
/// Teleport boss after X hits
/// </summary>
public class BossTeleport : MonoBehaviour 
{
    /// <summary>
    /// Amount of hits before teleporting
    /// </summary>
    public int _hitMax = 10;

    /// <summary>
    /// Cached counter and computed teleport position
    /// </summary>
    private int _hitCounter;
    private Vector3 _newPos;

    /// <summary>
    /// Asset references
    /// </summary>
    private Object _spawnParticle;

    private void Awake()
    {
        _spawnParticle = AssetManager.Instance.Load("EnemyTeleport");
    }

    private void Start()
    {}

    private void Update()
    {}

    public void EntityOnDeath()
    {
        for (int i = 0; i < 10; i++)
        {
            GameObject obj = (GameObject) Instantiate(AssetManager.Instance.Load("Coins"));
            obj.GetComponent<PickUpCoin>().Value = 5;
            obj.GetComponent<PickUpCoin>().Temporary = true;
            obj.transform.SetParent(GameObject.Find("GameStage").transform);
            obj.transform.position = gameObject.transform.position + new Vector3(0f, 1f, 0f);
            obj.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-10f, 10f), Random.Range(10f, 30f), 0f));
        }
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_BOSSES, 1);
    }

    public void EntityOnHealthDamage(Bullet bullet)
    {
        // Pre-increment plus equality, so with _hitMax 10 the tenth hit triggers. The counter
        // resets only when the coroutine ends, so hits arriving meanwhile push it past _hitMax and
        // cannot retrigger it.
        if(++_hitCounter == _hitMax)
        {
            this.gameObject.GetComponent<Entity>().enabled = false;
            this.gameObject.GetComponent<CollisionControl2D>().enabled = false;
            ShootBase[] turrents = this.gameObject.GetComponentsInChildren<ShootBase>();
            foreach(ShootBase t in turrents)
            {
                t.enabled = false;
            }
            this.gameObject.GetComponent<VisionMesh>().enabled = false;
            this.gameObject.GetComponent<BoxCollider2D>().enabled = false;
            this.gameObject.AddComponent<FlashSpriteColor>().SetDuration(3f);
            Vector2 roomSize = this.gameObject.transform.parent.gameObject.GetComponent<RoomBehaviour>().Size;
            // The position is local to the room, taking its origin as the center: x stays 3 units
            // inside each side, and y is an integer 4 to 9 (the upper bound is exclusive) minus
            // half the height. For example, a 20x16 room gives x in [-7, 7] and y from -4 to 1.
            _newPos = new Vector3(Random.Range(3f - roomSize.x / 2f, -3f + roomSize.x / 2f), Random.Range(4, 10) - roomSize.y / 2f);
            // The effect is placed in world space by adding the room's position.
            GameObject particle = Instantiate(_spawnParticle, _newPos + this.gameObject.transform.parent.position, new Quaternion()) as GameObject;
            StartCoroutine(teleport());
        }
    }

    /// <summary>
    /// Reset boss position and state
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator teleport()
    {
        yield return new WaitForSeconds(3f);
        _hitCounter = 0;
        this.gameObject.GetComponent<Entity>().enabled = true;
        this.gameObject.GetComponent<CollisionControl2D>().enabled = true;
        ShootBase[] turrents = this.gameObject.GetComponentsInChildren<ShootBase>();
        foreach(ShootBase t in turrents)
        {
            t.enabled = true;
            t.Reinitialize();
        }
        this.gameObject.GetComponent<VisionMesh>().enabled = true;
        this.gameObject.GetComponent<BoxCollider2D>().enabled = true;
        // Uses the spot chosen when the teleport began, so the effect and the arrival match.
        this.gameObject.transform.localPosition = _newPos;
    }
}
