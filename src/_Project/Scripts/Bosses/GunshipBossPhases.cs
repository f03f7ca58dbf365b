/*
 * Runs the gunship boss fight by comparing the health fraction against falling thresholds each
 * time damage arrives. When a threshold is crossed, it switches which weapon components run,
 * toggles high ground, summons soldiers, shows or hides the three lasers, raises the force field
 * and increments Phase. The blocks are tested top to bottom in one call, so a hit that skips
 * several thresholds advances several phases at once. Most delayed LeanTween callbacks recheck
 * Phase first, so a later transition suppresses effects meant for an earlier phase.
 */
using System;
using UnityEngine;


public class GunshipBossPhases : MonoBehaviour {

	/// <summary>
	/// Set to 1 in Awake and only ever incremented; delayed callbacks compare against it to tell
	/// whether their phase is still current.
	/// </summary>
	public int Phase;

	private Entity _entity;
	private BossForceField _forcefield;
	private GunshipBossMovement _movement;
	private GunshipBossGuns _guns;
	private GunshipBossHMissiles _missiles;

	private UnityEngine.Object _spawnParticle;

	private GameObject _laserC;
	private GameObject _laserL;
	private GameObject _laserR;

	private void Awake() {
		Phase = 1;

		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<GunshipBossMovement>();
		_guns = gameObject.GetComponent<GunshipBossGuns>();
		_missiles = gameObject.GetComponent<GunshipBossHMissiles>();
		
		// Each child must exist under exactly these names, because Find returns null and reading
		// .gameObject then throws during Awake.
		_laserC = gameObject.transform.Find("LaserCenter").gameObject;
		_laserL = gameObject.transform.Find("LaserLeft").gameObject;
		_laserR = gameObject.transform.Find("LaserRight").gameObject;

		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		
		gameObject.AddComponent<BossDeathDrops>();
	}

	private void Start() {

    }

	private void Update() {

	}

	public void EntityOnHealthDamage(Bullet bullet) {
		// Thresholds fall as 26/30 ≈ 0.867, 22/30 ≈ 0.733, 16/30 ≈ 0.533, 10/30 ≈ 0.333 and
		// finally 0.2, so health at 0.85 passes only the first.
		var phaseChange = 26f / 30f;
		// Example: one hit taking health from 0.9 to 0.7 passes this block, sets Phase to 2, then
		// immediately passes the next block too, ending in Phase 3.
		if (Phase == 1) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_guns.Activate(false);
				
				//PHASE START
				LeanTween.delayedCall(3f, ()=>{ if (Phase == 2) _missiles.Activate(true); });
				Phase++;
				_forcefield.Activate(true);
			}
		}
		
		phaseChange = 22f / 30f;
		if (Phase == 2) {
			if (_entity.GetPercHealth() <= phaseChange) {
				// The boss holds high ground for 24 s, with soldier pairs at 3 s and 12 s, each
				// gated on still being in phase 3.
				_movement.SetHighGround(true);
				LeanTween.delayedCall(3f, ()=> {
					if (Phase == 3) {
						_guns.Activate(true);
						summonSoldiers();
						summonSoldiers();
					}
				});
				LeanTween.delayedCall(12f, ()=>{
					if (Phase == 3) {
						summonSoldiers();
						summonSoldiers();
					}
				});
				LeanTween.delayedCall(24f, ()=> {
					if (Phase == 3) _movement.SetHighGround(false);
				});
				_missiles.Activate(false);
				
				//PHASE START
				_forcefield.Activate(true);
				Phase++;
			}
		}

		phaseChange = 16f / 30f;
		if (Phase == 3) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_movement.SetHighGround(false);
				_guns.Activate(false);
				
				//PHASE START
				summonSoldiers();
				summonSoldiers();
				LeanTween.delayedCall(gameObject, 3f, ()=> {
					if (Phase != 4) return;
					_laserC.SetActive(true);
					_laserL.SetActive(true);
					_laserR.SetActive(true);
				});
				_forcefield.Activate(true);
				Phase++;
			}
		}
		
		phaseChange = 10f / 30f;
		if (Phase == 4) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_laserC.SetActive(false);
				_laserL.SetActive(false);
				_laserR.SetActive(false);
				_movement.SetHighGround(true);
				LeanTween.delayedCall(3f, ()=> {
					if (Phase == 5) {
						_guns.Activate(true);
						summonSoldiers();
						summonSoldiers();
					}
				});
				LeanTween.delayedCall(12f, ()=>{
					if (Phase == 5) {
						summonSoldiers();
						summonSoldiers();
					}
				});
				LeanTween.delayedCall(24f, ()=> {
					if (Phase == 5) {
						summonSoldiers();
						summonSoldiers();
					}
				});
				// This callback has no Phase check, so it runs 36 s later whatever phase the fight
				// has reached.
				LeanTween.delayedCall(36f, ()=> {
					_movement.SetHighGround(false);
				});
				_missiles.Activate(false);
				
				//PHASE START
				_forcefield.Activate(true);
				Phase++;
			}
		}
		
		// The last threshold is 0.2; Phase becomes 6 here, and no block matches after that.
		phaseChange = 2f / 10f;
		if (Phase == 5) {
			if (_entity.GetPercHealth() <= phaseChange) {
				_forcefield.Activate(true);
				summonSoldiers();
				summonSoldiers();
				_guns.Activate(false);

				// Lasers and single-burst missiles start together after 3 s, with no Phase check.
				LeanTween.delayedCall(gameObject, 3f, ()=> {
					_laserC.SetActive(true);
					_laserL.SetActive(true);
					_laserR.SetActive(true);
					
					_missiles.Burst = 1f;
					_missiles.Activate(true);
				});
				
				//PHASE START
				Phase++;
			}
		}
	}

	private void summonSoldiers() {
		string enemy = "Enemies/SoldierHunter";
		
		// Computed once, so the particle and the soldier share the spot: a random x within ±6 of
		// the boss and 5 units below it, in the parent's local space.
		var spawnPos = gameObject.transform.localPosition + new Vector3(UnityEngine.Random.Range(-6f, 6f), -5);
		
		// Unity's overloaded null check makes this skip if the boss was destroyed during the
		// delay.
		LeanTween.delayedCall(0.016f, ()=> {
			if (this!= null && gameObject != null)
			{
				GameObject spawnpart = (GameObject) Instantiate(_spawnParticle, spawnPos, Quaternion.identity);
				// SetParent with false keeps the local values, so spawnPos ends up as the local
				// position under the boss's parent.
				spawnpart.transform.SetParent(gameObject.transform.parent, false);
			}
		});
		
		LeanTween.delayedCall(0.6f, ()=> {
			if (this != null && gameObject != null) {
				// CurrentLevel and SoldierLevel are forced to 4 and 2 only around the instantiate
				// and then restored. Any code that reads them while the soldier is created sees
				// these values, and the rest of the game keeps its own.
				int levelSave = GameManager.Instance.CurrentLevel;
				int soldierSave = GameManager.Instance.SoldierLevel;
				
				GameManager.Instance.CurrentLevel = 4;
				GameManager.Instance.SoldierLevel = 2;
				
				GameObject soldier =(GameObject) Instantiate(AssetManager.Instance.Load(enemy));
				soldier.GetComponent<Entity>().timeOut = -1f;
				soldier.GetComponent<SoldierShoot>().BulletLife = 1f;
				soldier.transform.SetParent(gameObject.transform.parent, false);
				soldier.transform.localPosition = spawnPos;
				
				soldier.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1));
				
				var ai = soldier.GetComponent<EnemyAIBase>();
				if (ai != null) {
					// The soldier starts on whatever the boss's guns are targeting.
					ai.SetCurrentTarget(_guns.GetCurrentTarget());
				}

				GameManager.Instance.CurrentLevel = levelSave;
				GameManager.Instance.SoldierLevel = soldierSave;
			}
		});
	}
	
	public void EntityOnDeath() {
		LeanTween.moveLocalY(gameObject.transform.Find("Armature").gameObject, 1.75f, 0.125f);

		var obstacles = gameObject.GetComponentsInChildren<ObstacleMove>();
		foreach (var obstacle in obstacles) {
			Destroy(obstacle.gameObject);
		}
		Destroy(_laserC);
		Destroy(_laserL);
		Destroy(_laserR);
		
		enabled = false;
	}
}
