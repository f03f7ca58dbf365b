/*
 * Hides its own GameObject in Awake, so the object starts inactive.
 */
using UnityEngine;

public class DisableCheatButton : MonoBehaviour
{
	void Awake ()
	{
        gameObject.SetActive(false);
    }
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
