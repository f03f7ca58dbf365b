/*
 * Spawns floating checkpoint text 1.33 below itself. On first player contact it stores this
 * position as GameManager's last checkpoint, doubles its scale and plays a sound.
 */
using UnityEngine;

// Check Point
public class PickUpCheckpoint : PickUpBase {
	
	private bool _willUpdate;
	private GameObject _alienText;

	// Use this for initialization
	void Start ()
	{
		_willUpdate = true;
	
		_alienText = Instantiate(AssetManager.Instance.Load("UI/InGame/FloatingText"), gameObject.transform.position + new Vector3(0.0f, -1.33f, 0.0f), new Quaternion()) as GameObject;
		_alienText.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_checkpoint"), -1);
		_alienText.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
	}

	/// <summary>
	/// Unity calls this in place of the base method; doPickup clears _willUpdate, which stops all
	/// further checks, so the checkpoint triggers once.
	/// </summary>
	void FixedUpdate()
	{
		if(_willUpdate)
			base.FixedUpdate();
	}

	
	protected override void doPickup(GameObject go) 
	{
		_willUpdate = false;

		GameManager.Instance.LastCheckpoint = gameObject.transform.position;

		gameObject.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);

		AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1.0f);
	}
}
