/*
 * Runs the hunter boss fight as health thresholds, tested top to bottom on each damage call so one
 * large hit can pass several. Each transition retunes HunterBossMovement, switches weapons,
 * summons a minihunter, raises the force field and increments Phase. summonHunter reads Phase 0.6
 * s later, after the increment: leaving phase 1 gives the minihunter a gun, and leaving phase 2 or
 * 4 gives it a shotgun. Leaving phase 3 gives it minimized missiles. If several transitions happen
 * in one hit, every minihunter sees the final phase.
 */
using System;
using UnityEngine;


public class HunterBossPhases : MonoBehaviour {

	public int Phase;

	private Entity _entity;
	private BossForceField _forcefield;
	private HunterBossMovement _movement;
	private HunterBossGuns _guns;
	private HunterBossHMissiles _missiles;
	private HunterBossSMissiles _screenMissiles;

	private UnityEngine.Object _spawnParticle;
	
	private void Awake() {
		Phase = 1;
	
		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<HunterBossMovement>();
		_guns = gameObject.GetComponent<HunterBossGuns>();
		_missiles = gameObject.GetComponent<HunterBossHMissiles>();
		_screenMissiles = gameObject.GetComponent<HunterBossSMissiles>();
		
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");

		gameObject.AddComponent<BossDeathDrops>();
	}

	private void Start() {

    }

	private void Update() {

	}

	public void EntityOnHealthDamage(Bullet bullet) {
		var phaseChange = 26f / 30f;
		if (Phase == 1) {
			//Change Direction
			float x = Mathf.Deg2Rad * GOMacros.getAngleTo(gameObject, bullet.gameObject);
			gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(x)) < 0;
			
			if (_entity.GetPercHealth() <= phaseChange) {
				//Change Mode
				_movement.RunX = true;
				_movement.Speed = .05f;
				
				summonHunter();

				//PHASE START
				_forcefield.Activate(true);
				Phase++;
			}
		}
		
		phaseChange = 22f / 30f;
		if (Phase == 2) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_guns.Activate(false);
				
				//Summon shotgun guy
				summonHunter();

				//PHASE START
				_forcefield.Activate(true);
				Phase++;
			}
		}
		
		phaseChange = 16f / 30f;
		if (Phase == 3) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_movement.FollowX = true;
				_missiles.Activate(false);
				
				summonHunter();
				// Guns return after 3 s with no Phase check.
				LeanTween.delayedCall(3f, ()=>_guns.Activate(true));

				//PHASE START
				_forcefield.Activate(true);
				Phase++;
			}
		}
		
		phaseChange = 10f / 30f;
		if (Phase == 4) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_movement.Speed = .05f;
				_movement.RangeToTarget = 10;
				_guns.Burst = 2;
				_guns.BulletRecoil = 30f;
				
				//Summon a shotgun guy
				//Last summon for now.
				summonHunter();
				
				// After 3 s, homing missiles are swapped for the screen missiles and the guns
				// resume.
				LeanTween.delayedCall(3f, ()=> {
					_missiles.Activate(false);
					_screenMissiles.Activate(true);
					_guns.Activate(true);
				});
				
				//PHASE START
				_forcefield.Activate(true);
				Phase++;
			}
		}
	}

	private void summonHunter() {
		var hunter = "Enemies/Bosses/Minihunter";
		
		// Spawns on the far side of the room center from the boss; example: boss x 30 ≥ 28 gives
		// −9, so the minihunter appears at x 19.
		var offsetdist = gameObject.transform.localPosition.x >= _movement.RoomCenter.x ? -9 : 9;
		
		var spawnPos = _movement.RoomCenter + new Vector3(offsetdist, UnityEngine.Random.Range(-6f, 6f) , 0);

		LeanTween.delayedCall(0.016f, ()=> {
			if (this!= null && gameObject != null)
			{
				GameObject snapart = (GameObject) Instantiate(_spawnParticle, spawnPos, new Quaternion());
				snapart.transform.SetParent(gameObject.transform.parent, false);
			}
		});
		
		LeanTween.delayedCall(0.6f, ()=> {
			if (this != null && gameObject != null) {
				GameObject hunt =(GameObject) Instantiate(AssetManager.Instance.Load(hunter));
				hunt.GetComponent<Entity>().timeOut = -1f;
				hunt.transform.SetParent(gameObject.transform.parent, false);
				hunt.transform.localPosition = spawnPos;
				
				// Phase is read when the callback fires, so it already holds the incremented
				// value.
				if (Phase == 2) {
					hunt.AddComponent<HunterBossGuns>().Burst = 1;
					hunt.GetComponent<HunterBossGuns>().BulletSpeed = 3.5f;
					hunt.GetComponent<HunterBossGuns>().Unclamp();
				}

				if (Phase == 3 || Phase == 5) {
					hunt.AddComponent<XMaleBossShotgun>().Minimize();
				}
				
				if (Phase == 4) {
					hunt.AddComponent<HunterBossHMissiles>().Minimize();
				}
				
				//Target the same target as the boss hunter
				var ai = hunt.GetComponent<EnemyAIBase>();
				if(ai != null) {
					ai.SetCurrentTarget(_guns.GetCurrentTarget());
				}
			}
		});
	}

	/// <summary>
	/// Applies the same phase-1 facing rule when the shield is hit instead of health.
	/// </summary>
	private void EntityOnShieldDamage(Bullet bullet) {
		if (Phase == 1) {
			//Change Direction
			float x = Mathf.Deg2Rad * GOMacros.getAngleTo(gameObject, bullet.gameObject);
			gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(x)) < 0;
		}
	}
	
	public void EntityOnDeath() {
		// Raises the armature to local y 2.5 over about a third of a second.
		LeanTween.moveLocalY(gameObject.transform.Find("Armature").gameObject, 2.5f, 0.33333334f);
		enabled = false;
	}
}
