/*
 * Spins its object every frame by euler degrees per second on each axis, and can first add a
 * random whole-number start angle from 0 to 359 along the normalized direction of euler.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Vector3 euler;
    public bool randomStartRotation = false;

    void Start()
    {
        if (randomStartRotation)
        {
            transform.eulerAngles += euler.normalized * Random.Range(0, 360);
        }
    }

    void Update()
    {
        transform.eulerAngles += euler * Time.deltaTime;
    }

}
