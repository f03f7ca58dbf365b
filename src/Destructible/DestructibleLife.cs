/*
 * A destructible object that loses one health per OnHit and restarts a brown tint flash each time.
 * While sprites remain, it also swaps to a damaged sprite and attaches a fire particle at a random
 * point. On reaching exactly zero it plays a hit sound and schedules a flash-out. An object with
 * PickUpCivilian then plays Death and is removed after 1.1 s; any other object bursts temporary
 * coins, counts toward ACHIEVEMENT_OBJECTS and is removed after 0.5 s.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DestructibleLife : MonoBehaviour {

    public int          Health = 4;
    public List<Sprite> Sprites;

    private int         _spIndex;
    /// <summary>
    /// Loaded once in Awake and instantiated for every coin.
    /// </summary>
    private UnityEngine.Object  _coin;

    private bool        _didDestroy = false;

    void Awake () 
    {
        if (Sprites == null) Sprites = new List<Sprite>();
        _coin = AssetManager.Instance.Load("Coins");
    }
    
    void Start () 
    {
    }
    
    void Update () 
    {
    }

    void OnDestroy ()
    {
    }

    public
    void OnHit()
    {
        Health --;
        // Replaces any running tint flash with a new one.
        if (this.gameObject.GetComponent<FillSpriteColor>() != null)
        {
            UnityEngine.Object.Destroy(this.gameObject.GetComponent<FillSpriteColor>());
        }
        this.gameObject.AddComponent<FillSpriteColor>().Init(new Color(0.2f,0.06600001f,0.0f,0.15f), 0.33f);

        // The guard compares the hit count, not the halved index, so each sprite shows for two
        // hits. With 4 sprites, hits 0 to 3 show Sprites[0], [0], [1], [1], and from the fifth hit
        // on nothing is swapped and no fire is added.
        if (_spIndex < Sprites.Count)
        {
            this.gameObject.GetComponent<SpriteRenderer>().sprite = Sprites[Mathf.FloorToInt(_spIndex/2)];
    
            GameObject o = UnityEngine.Object.Instantiate(AssetManager.Instance.Load("DestructibleFire"), 
                                          gameObject.transform.position, 
                                          gameObject.transform.rotation) as GameObject;

            ParticleSystem sys = o.GetComponent<ParticleSystem>();
            sys.Play();
            o.transform.SetParent(gameObject.transform);

            // The fire sits at a random local x within a third of the collider width either side,
            // and a local y between 0.15 and the collider height.
            Vector2 offsetRange = gameObject.GetComponent<BoxCollider2D>().size;
            offsetRange.x /= 3.0f;
            o.transform.localPosition = new Vector3(UnityEngine.Random.Range(-offsetRange.x,offsetRange.x), 
                                                     UnityEngine.Random.Range(0.15f,   offsetRange.y), 
                                                                          1.0f);
        }

        ++_spIndex;

        if (Health == 0)
        {
           // Dropping to -1 means later hits never satisfy the exact-zero test again, so the
           // destruction runs once: with Health 4, the fourth hit triggers it.
           this.Health--;
            AudioManager.Instance.PlayOneShot(AssetManager.Instance.Load("Audio/missile_hit") as AudioClip,
                                                  1.0f);
            StartCoroutine(fade());

            PickUpCivilian pc = gameObject.GetComponent<PickUpCivilian>();
            if (pc != null)
            {
                gameObject.GetComponent<AnimatorBase>().Play("Death");
                Destroy(this.gameObject, 1.1f);
            } else
            {
                _didDestroy = true;
            }

            if (_didDestroy)
            {
                AudioManager.Instance.PlayOneShot(AssetManager.Instance.Load("Audio/coins") as AudioClip,
                                                      1.0f);

                // Each coin spawns one unit above the object under GameStage and gets a random
                // upward push through its CollisionControl2D.
                for (int i = 0; i < GameManager.Instance.CoinSpawnRate()/2; ++i)
                {
                    GameObject o = UnityEngine.Object.Instantiate(_coin) as GameObject;
                    o.GetComponent<PickUpCoin>().Temporary = true;
                    o.transform.SetParent(GameObject.Find("GameStage").transform);
                    o.transform.position = this.gameObject.transform.position + new Vector3(0.0f,1.0f,0.0f);
                    o.GetComponent<CollisionControl2D>().AddVelocity(new UnityEngine.Vector3(UnityEngine.Random.Range(-5.0f, 5.0f), 
                                                                                             UnityEngine.Random.Range(10.0f, 30.0f), 
                                                                                             0.0f)
                                                                    );
                }
                UnityEngine.Object.Destroy(this.gameObject,0.5f);
                AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_OBJECTS, 1);
            }
        }
    }
    
    /// <summary>
    /// Waits 3 s, then adds a 0.5 s FlashSprite.
    /// </summary>
    IEnumerator fade()
    {
        yield return new WaitForSeconds(3.0f);
        gameObject.AddComponent<FlashSprite>().SetDuration(0.5f);
    }
}
