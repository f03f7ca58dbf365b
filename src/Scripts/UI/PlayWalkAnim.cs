/*
 * Plays the "Walk" state on the first child Animator every frame.
 */
using UnityEngine;

public class PlayWalkAnim : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
		gameObject.GetComponentInChildren<Animator>().Play("Walk");
	}
}
