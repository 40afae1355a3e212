/*
 * Moves the object by offset while enabled and moves it back when disabled.
 */
using UnityEngine;

public class Offset : MonoBehaviour {

  public Vector3 offset;

  void OnEnable() {
    transform.position += offset;
  }

  void OnDisable() {
    transform.position -= offset;
  }
}
