/*
 * Runs the boss fight in four phases keyed to health percentage. Awake caches the sibling
 * movement, force-field and weapon components. Each health hit checks the 80%, 60% and 33.3%
 * thresholds and, on crossing one, swaps the active weapons and retunes XMaleBossAI. Start finds
 * and hides the BossLife UI, which any shield or health hit reveals and points at this boss.
 */
using UnityEngine;

using GameSparks.Core;
using GameSparks.RT;

public class XFemaleBossPhases : MonoBehaviour {
	public int Phase;
	Entity _entity;
	BossForceField _forcefield;
	XMaleBossAI _movement;
	XFemaleBossKunai _kunai;
	XFemaleBossBoomerang _boomerang;
	XFemaleBossSlash _slash;

	GameObject _bossLife;

	void Awake() {
		Phase = 1;
		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<XMaleBossAI>();
		_kunai = gameObject.GetComponent<XFemaleBossKunai>();
		_boomerang = gameObject.GetComponent<XFemaleBossBoomerang>();
		_slash = gameObject.GetComponent<XFemaleBossSlash>();

		gameObject.AddComponent<BossDeathDrops>();

	}

	// Use this for initialization
	void Start () {
		_bossLife = GameObject.Find ("CanvasUI").transform.Find ("BossLife").gameObject;
		_bossLife.SetActive (false);
	}

	// Update is called once per frame
	void Update () {
	}

	public void EntityOnShieldDamage(Bullet bullet) {
		_bossLife.SetActive (true);
		_bossLife.GetComponent<BossLifeHandler> ().SetTarget (gameObject);
	}

	public void EntityOnHealthDamage(Bullet bullet) {
		_bossLife.SetActive (true);
		_bossLife.GetComponent<BossLifeHandler> ().SetTarget (gameObject);
		// The three checks are separate ifs, so one big hit can pass several thresholds. For
		// example, health dropping from 85% to 50% moves Phase 1→2→3 in a single call. The phase-2
		// delayed call then finds Phase == 3 and never enables the slash.
		if (Phase == 1 && _entity.GetPercHealth () <= 0.80f) {
			Phase ++;
			//ACTIVATE FORCE FIELD
			_forcefield.Activate(true);
			_kunai.Activate(false);
			_movement.DefaultWalk = 7;
			_movement.RangeToTarget = 4;
			_movement.WillFollow = true;
			_movement.WillRun = false;
			LeanTween.delayedCall (gameObject, 2f, () => {
				if (Phase == 2) _slash.Activate(true);
			});
		}
		if (Phase == 2 && _entity.GetPercHealth () <= 0.60f) {
			Phase ++;
			_forcefield.Activate(true);
			_movement.DefaultWalk = 5;
			_movement.WillFollow = false;
			_movement.WillRun = true;
			_movement.RangeToTarget = 6;
			_slash.Activate(false);
			//Boomerang Lance
			LeanTween.delayedCall (gameObject, 2f, () => {
				if (Phase == 3) _boomerang.Activate(true);
			});
		}
		if (Phase == 3 && _entity.GetPercHealth () <= 0.33333334f) {
			Phase ++;
			//ACTIVATE FORCE FIELD
			_forcefield.Activate(true);
			_movement.DefaultWalk = 7;
			_movement.RangeToTarget = 4;
			_movement.WillFollow = true;
			_movement.WillRun = false;
			_boomerang.Activate(false);
			// Unlike the earlier delayed calls, this one has no Phase check before enabling both
			// weapons.
			LeanTween.delayedCall (gameObject, 2f, () => {
				_slash.Activate(true);
				_kunai.Activate(true);
			});
		}
	}

	public void EntityOnDeath() {
		LeanTween.moveLocalY(gameObject.transform.Find("Armature").gameObject, -0.5F, 0.125F);
		LeanTween.rotateLocal(gameObject.transform.Find("Armature").gameObject, new Vector3(0,0,-90), 0.125F);
		// Cancels the delayed weapon activations bound to this object. The two death tweens target
		// the Armature child, so they still play.
		LeanTween.cancel (gameObject);
		this.enabled = false;
	}
}
