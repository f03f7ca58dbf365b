using UnityEngine;

/// <summary>
/// Has no fields, and its Start is empty.
/// </summary>
public class BlurPlatformDependent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
}
