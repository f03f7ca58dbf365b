/*
 * On death, scatters temporary coins upward from the body, counts one boss kill and slows the game
 * to half speed while two explosion bursts play one second apart. It then turns the body into a
 * burning wreck: it plays the Crash animation, moves the body to the Destructibles layer so it
 * only collides with Obstacles, and attaches five fire emitters. The explosion prefab is loaded
 * once in Awake and reused by both bursts.
 */
using UnityEngine;

/// <summary>
/// Drops coins and plays crash effects on death
/// </summary>
public class BossDeathDrops : MonoBehaviour 
{
    /// <summary>
    /// Cached asset references
    /// </summary>
    private Object _spawnParticle;

    private void Awake()
    {
        _spawnParticle = AssetManager.Instance.Load("Particles/GalakZ/GalakZ");
    }

    private void Start()
    {}

    private void Update()
    {}

    public void EntityOnDeath()
    {
        GameObject particle;
        // Coin count scales with the game manager's spawn rate and is truncated. For example, a
        // rate of 3 gives (int)4.5 = 4 coins, and any rate below 2/3 gives none.
        for (int i = 0; i < (int)(GameManager.Instance.CoinSpawnRate() * 1.5f); i++)
        {
            GameObject obj = (GameObject) Instantiate(AssetManager.Instance.Load("Coins"));
            obj.GetComponent<PickUpCoin>().Value = 5;
            obj.GetComponent<PickUpCoin>().Temporary = true;
            obj.transform.SetParent(GameObject.Find("GameStage").transform);
            obj.transform.position = gameObject.transform.position + new Vector3(0f, 1f, 0f);
            obj.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-10f, 10f), Random.Range(10f, 30f), 0f));
        }

        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_BOSSES, 1);

        // The first burst is parented with worldPositionStays false, so its zero position is local
        // and it follows the wreck.
        particle = Instantiate(_spawnParticle, Vector3.zero, new Quaternion()) as GameObject;
        particle.transform.SetParent(gameObject.transform, false);

        // Halves game speed; the delayed call restores it to 1 and leaves a second burst parented
        // to the stage, not the body.
        Time.timeScale = 0.5f;
        LeanTween.delayedCall(1.0f, () =>
            {
                GameObject particle2 = Instantiate(_spawnParticle, gameObject.transform.position, new Quaternion()) as GameObject;
                particle2.transform.SetParent(GameObject.Find("GameStage").transform);
                Time.timeScale = 1f;
            });

        this.gameObject.GetComponent<AnimatorBase>().Play("Crash");
        this.gameObject.GetComponent<CollisionControl2D>().CollisionMask = (1 << LayerMask.NameToLayer("Obstacles"));
        this.gameObject.layer = LayerMask.NameToLayer("Destructibles");
        this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Destructibles";
        for (int i = 0; i < 5; i++)
        {
            GameObject fire = Instantiate(AssetManager.Instance.Load("DestructibleFire"), gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            ParticleSystem f = fire.GetComponent<ParticleSystem>();
            f.Play();
            fire.transform.SetParent(gameObject.transform);
            Vector2 c = gameObject.GetComponent<BoxCollider2D>().size;
            // Offsets reach the collider's full width and height either way from the center, and z
            // of 1 sets the local depth.
            fire.transform.localPosition = new Vector3(Random.Range(-c.x, c.x), Random.Range(-c.y, c.y), 1f);
        }
    }
}
