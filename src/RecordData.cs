/*
 * One serializable sample of recorded motion: a timestamp with the position and rotation at that
 * moment.
 */
using System;
using UnityEngine;

[Serializable]
public struct RecordData
{
    public float time;
    public Vector3 position;
    public Quaternion rotation;
}
