/*
 * Runs the drone boss's health phases. Each damage callback compares the health fraction with a
 * falling threshold; on crossing it, the code raises the force field, toggles the laser and
 * all-direction weapons, changes movement and summons minions. The checks are separate ifs, so one
 * large hit can pass several thresholds in one call: going from phase 1 straight to 0.5 health
 * runs the blocks for phases 1, 2 and 3 and ends in phase 4. The delayed callbacks recheck Phase,
 * so they do nothing once the boss has moved past that phase.
 */
using UnityEngine;
using Random = UnityEngine.Random;
public class DroneBossPhases : MonoBehaviour
{

	public int Phase;
	Entity _entity;

	BossForceField _forcefield;
	DroneBossMovement _movement;
	DroneBossLaser _laser;
	DroneBossAllDir _allDir;

	GameObject _beam;

	UnityEngine.Object _spawnParticle;

	// Use this for initialization
	private void Awake()
	{
		Phase = 1;
		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<DroneBossMovement>();
		_laser = gameObject.GetComponent<DroneBossLaser>();
		_allDir = gameObject.GetComponent<DroneBossAllDir>();

		_beam = gameObject.transform.Find("LaserVariable").gameObject;

		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");

		gameObject.AddComponent<BossDeathDrops>();
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public void EntityOnHealthDamage(Bullet bullet)
	{
		if(Phase==1 && _entity.GetPercHealth()<=0.8666667f)
		{
			Phase++;
			summonDrones();
			_forcefield.Activate(true);
		}

		if(Phase==2 && _entity.GetPercHealth()<=0.73333335f)
		{
			_forcefield.Activate(true);
			_movement.StartPatrol();
			summonDrones();
			Phase++;
		}

		if(Phase==3 && _entity.GetPercHealth()<=0.53333336f)
		{
			_forcefield.Activate(true);
			_laser.Activate(false);
			summonDrones();
			LeanTween.delayedCall(gameObject, 1.5f, () => 
			{
				if(Phase==4) _allDir.Activate(true);
			});
			Phase++;
		}

		if(Phase==4 && _entity.GetPercHealth()<=0.33333334f)
		{
			_forcefield.Activate(true);
			// Cooldown and Burst are changed while the laser is off; they come into play when the
			// delayed callback switches it back on 2 seconds later.
			_laser.Cooldown = 1.5f;
			_laser.Burst = 4;
			LeanTween.delayedCall(gameObject, 2, () => 
			{
				if(Phase!=5) return;
				_beam.SetActive(true);
				_laser.Activate(true);
			});
			_allDir.Activate(false);
			_movement.StartRandom();
			Phase++;
		}

		if(Phase==5 && _entity.GetPercHealth()<=0.2f)
		{
			summonDrones();
			summonDrones();
			_forcefield.Activate(true);
			_laser.Activate(false);
			_allDir.NoClamp();
			_allDir.Burst = 1;
			_allDir.Activate(true);
			Phase++;
		}
	}

	void summonDrones()
	{
		string enemy = "Enemies/AlarmLaser";
		// Phase is read when summonDrones is called. The two summons made in phase 2 spawn
		// AlarmLaser and later ones spawn AlarmDrone. The prefab name is fixed before the 0.6
		// second delay.
		if(3<=Phase)
		{
			enemy = "Enemies/AlarmDrone";
		}

		Vector3 spawnPos = _movement.RoomCenter + new Vector3(Random.Range(-7f, 7f), Random.Range(-3f, 4f));
		
		LeanTween.delayedCall(0.016f, () => 
		{
			// Unity's null check on this turns true once the boss is destroyed, so a callback
			// still pending after death does nothing.
			if(this!=null && gameObject!=null)
			{
				GameObject go = Instantiate(_spawnParticle, spawnPos, new Quaternion()) as GameObject;
				go.transform.SetParent(gameObject.transform.parent, false);
			}
		});
		
		LeanTween.delayedCall(0.6f, () => 
		{
			if(this!=null && gameObject!=null)
			{
				int firstlevel = GameManager.Instance.CurrentLevel;
				int firstalarm = GameManager.Instance.AlarmLevel;
				
				// Instantiate runs the prefab's Awake at once, so code there that reads these
				// GameManager values sees 9 and 3. The original values are put back straight
				// after.
				GameManager.Instance.CurrentLevel = 9;
				GameManager.Instance.AlarmLevel = 3;
				GameObject drone = Instantiate(AssetManager.Instance.Load(enemy)) as GameObject;
				
				drone.GetComponent<Entity>().timeOut = -1f;
				drone.GetComponent<VisionMesh>().StartAngle = Random.Range(0, 360);
				drone.GetComponent<VisionMesh>().Range = 12;
				drone.GetComponent<VisionMesh>().Arc = 20;
				if(drone.GetComponent<EnemyAIWalk>())
				{
					Destroy(drone.GetComponent<EnemyAIWalk>());
				}
				if(drone.GetComponent<AlarmDroneShoot>())
				{
					drone.GetComponent<AlarmDroneShoot>().Burst = 2;
				}
				if(drone.GetComponent<AlarmLaserShoot>())
				{
					drone.GetComponent<AlarmLaserShoot>().Burst = 2;
				}
				drone.transform.SetParent(gameObject.transform.parent, false);
				// The spawn particle and the drone use the same spawnPos as a local position under
				// the boss's parent, so both appear at one spot around RoomCenter.
				drone.transform.localPosition = spawnPos;
				
				GameManager.Instance.CurrentLevel = firstlevel;
				GameManager.Instance.AlarmLevel = firstalarm;
			}
		});
    }

	public void EntityOnDeath()
	{
		Destroy(_beam);
		enabled = false;
	}
}
