/*
 * Forces the attached Scrollbar's handle size to zero in both Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarScaleFix : MonoBehaviour {

  private void Awake() {
    transform.GetComponent<Scrollbar>().size = 0;
  }
  private void Start() {
    transform.GetComponent<Scrollbar>().size = 0;
  }
}
