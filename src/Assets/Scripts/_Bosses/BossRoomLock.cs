/*
 * Turns the room into a boss arena. After 3 seconds, a coroutine polls every 0.33 seconds for
 * players and enemies in the room's box collider and starts a lock or unlock sequence. Locking
 * shows a warning banner and closes the doors, then endWarning wakes the boss units, their
 * shooters and the life bar. Unlocking opens the doors and pauses and hides the units again.
 * _locked keeps a sequence from rerunning, _isAnimating stops polling while one runs, and each
 * sequence waits while the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lock player when enters the room from the door bounds
/// </summary>
public class BossRoomLock : MonoBehaviour {

    /// <summary>
    /// Units are hidden in Start, and the polling loop prunes dead ones, so the list shrinks as
    /// bosses die.
    /// </summary>
    public List<GameObject> BossUnits = new List<GameObject>();

    /// <summary>
    /// Animation states
    /// </summary>
    private bool _locked;
    private Object _spawnParticle;
    private bool _wasActivated;
    private bool _isAnimating;
    private GameObject _bossLife;

	// Use this for initialization
	void Start () 
    {
        _spawnParticle = AssetManager.Instance.Load("Particles/teleport_weld/tp_anim");
        _wasActivated = false;
        _isAnimating = false;
        StartCoroutine(doorLocks());
        foreach(GameObject unit in BossUnits)
        {
            unit.SetActive(false);
        }
        // Needs a CanvasUI object with a BossLife child; the bar stays hidden until endWarning.
        _bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
        _bossLife.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Check if the room doors should unlock or lock
    /// </summary>
    private System.Collections.IEnumerator doorLocks()
    {
        yield return new WaitForSeconds(3f);
        while(true)
        {
            // The player test area is the box shrunk by 1 unit at the top and bottom. Before the
            // first lock it is also narrowed by half an extent per side. For example, a box 20
            // wide (extent 10) gives a test area 10 wide until activation.
            Vector3 min = gameObject.GetComponent<BoxCollider2D>().bounds.min;
            Vector3 max = gameObject.GetComponent<BoxCollider2D>().bounds.max;
            min.y += 1f;
            max.y -= 1f;
            // remove bounds on first time
            if(!_wasActivated)
            {
                min.x += gameObject.GetComponent<BoxCollider2D>().bounds.extents.x * 0.5f;
                max.x -= gameObject.GetComponent<BoxCollider2D>().bounds.extents.x * 0.5f;
            }
            // consider this room as an arena, room is cleared when go inside and room is cleared
            if(!_isAnimating)
            {
                Collider2D[] collisionsPlayer = Physics2D.OverlapAreaAll(min, max, 1 << LayerMask.NameToLayer("Players"));
                // Enemies are counted over the full, unshrunk box.
                Collider2D[] collisionsTurrent = Physics2D.OverlapAreaAll(gameObject.GetComponent<BoxCollider2D>().bounds.min, gameObject.GetComponent<BoxCollider2D>().bounds.max, 1 << LayerMask.NameToLayer("Enemies"));
                // Dead units are filtered on a copy, which then replaces the field.
                List<GameObject> units = new List<GameObject>(BossUnits);
                for(int i = 0; i < units.Count; )
                {
                    if(units[i].GetComponent<Entity>().IsDead())
                    {
                        units.Remove(units[i]);
                        units.TrimExcess();
                    }
                    else
                    {
                        i++;
                    }
                }
                BossUnits = units;

                // lock if players are inside
                if(BossUnits.Count == 0 && collisionsTurrent.Length == 0)
                {
                    // This test runs before the player test, so a room with no living units and no
                    // enemies opens even with players inside.
                    StartCoroutine(doorUnlock());
                }
                else if(collisionsPlayer.Length > 0)
                {
                    StartCoroutine(doorLock());
                }
                // unlock if the room was cleared on first entrance (tutorial or start room)
                else if(collisionsPlayer.Length == 0 && collisionsTurrent.Length == 0 && !_wasActivated)
                {
                    StartCoroutine(doorUnlock());
                }
                // unlock if the room is in battle but there are no players inside
                else if(collisionsPlayer.Length == 0 && collisionsTurrent.Length >= 0 && _wasActivated)
                {
                    // Clearing _wasActivated makes later polls use the narrowed entry area again.
                    _wasActivated = false;
                    StartCoroutine(doorUnlock());
                }
            }
            yield return new WaitForSeconds(0.33f);
        }
    }

    private System.Collections.IEnumerator endWarning()
    {
        // Runs after doorLock. Once enabled, it shows and restarts each unit and points the life
        // bar at it, so with several units the bar ends on the last one.
        yield return new WaitForSeconds(2.5f);
        while(!this.enabled)
        {
            yield return new WaitForSeconds(1.25f);
        }
        foreach(GameObject unit in BossUnits)
        {
            // activate bosses and its turrents
            unit.SetActive(true);
            LeanTween.resume(unit);
            ShootBase[] shoots = unit.GetComponentsInChildren<ShootBase>();
            foreach(ShootBase s in shoots)
            {
                s.enabled = true;
                s.Reinitialize();
            }
            _bossLife.SetActive(true);
            _bossLife.GetComponent<BossLifeHandler>().SetTarget(unit);
        }
        // The banner is shrunk away only if the Warning child exists.
        if(GameObject.Find("CanvasTransition").transform.Find("Warning"))
        {
            GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Warning").gameObject;
            LeanTween.scaleY(clear, 0f, 0.1f);
        }
        _isAnimating = false;
    }

    private System.Collections.IEnumerator doorUnlock()
    {
        // _locked is cleared before the 3-second wait, so polls in the meantime cannot start a
        // second unlock.
        if(_locked)
        {
            _isAnimating = true;
            _locked = false;
            yield return new WaitForSeconds(3f);
            while(!this.enabled)
            {
                yield return new WaitForSeconds(1.5f);
            }
            _locked = false;
            this.gameObject.GetComponent<RoomBehaviour>().SetDoorsEnabled(false);
            foreach(GameObject unit in BossUnits)
            {
                // unable / reset bosses and its turrents
                LeanTween.pause(unit);
                unit.SetActive(false);
                ShootBase[] shoots = unit.GetComponentsInChildren<ShootBase>();
                foreach(ShootBase s in shoots)
                {
                    s.enabled = false;
                }
            }
            _isAnimating = false;
            _bossLife.SetActive(false);
            _bossLife.GetComponent<BossLifeHandler>().SetTarget(null);
        }
    }

    private System.Collections.IEnumerator doorLock()
    {
        if(!_locked)
        {
            // All three flags are set before the first yield, so polls during the sequence start
            // nothing new.
            _isAnimating = true;
            _wasActivated = true;
            _locked = true;
            GameObject warning = GameObject.Find("CanvasTransition").transform.Find("Warning").gameObject;
            warning.SetActive(true);
            GOMacros.SetScale(warning, 1f, 0f, 1f);
            LeanTween.scaleY(warning, 1f, 0.1f);
            // The 6-second pulse roughly spans this sequence plus endWarning (1 + 2 + 2.5
            // seconds).
            warning.transform.Find("Image").gameObject.AddComponent<PulseSprite>().SetDuration(6f);
            yield return new WaitForSeconds(1f);
            while(!this.enabled)
            {
                yield return new WaitForSeconds(0.5f);
            }
            // Doors close one second into the warning; units appear two seconds later, after the
            // spawn particles.
            this.gameObject.GetComponent<RoomBehaviour>().SetDoorsEnabled(true);
            yield return new WaitForSeconds(2f);
            while(!this.enabled)
            {
                yield return new WaitForSeconds(1f);
            }
            foreach(GameObject unit in BossUnits)
            {
                // particle to spawn the boss unit
                GameObject particle = Instantiate(_spawnParticle, unit.transform.position, new Quaternion()) as GameObject;
                GOMacros.SetScale(particle, 1.7f, 1.7f, 1.7f);
            }
            StartCoroutine(endWarning());
        }
    }
}
