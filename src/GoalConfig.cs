/*
 * A serializable goal: a 2D hole position and a radius, stored as a plain value type that Unity
 * can show in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public struct GoalConfig
{
    public Vector2 hole;
    public float radius;
}
