/*
 * Declares Unity callbacks and pointer handlers whose bodies are all empty.
 */
using UnityEngine;

using System.Runtime.CompilerServices;

public class CharacterButtonHandler : MonoBehaviour
{
	void Start () {}
	void Update () {}

	private void clickListener() {}

	public void OnPointerDown(){}

	void OnDestroy() {}
}
