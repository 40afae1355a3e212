/*
 * Extension helpers for formatting lists in brackets, testing whether an array holds an item, and
 * turning vectors and camera points into the logical coordinates of the GUI class. The GUI
 * conversions depend on GUI.Scale and GUI.Height, so they follow the retina state set there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public static class Extensions
{
    public static string PrettyPrint<T>(this IEnumerable<T> elements)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("[");

        foreach (T element in elements)
        {
            builder.Append(element).Append(", ");
        }
        
        // A length above 2 means at least one element was added; this strips the last ", " so that
        // 1 and 2 print as [1, 2] and an empty list prints as [].
        if (builder.Length > 2)
        {
            builder.Remove(builder.Length - 2, 2);
        }

        builder.Append("]");

        return builder.ToString();
    }
    
    public static string PrettyPrint<T>(this T[] array)
    {
        StringBuilder builder = new StringBuilder();
        
        builder.Append("[");
        
        foreach (T element in array)
        {
            builder.Append(element).Append(", ");
        }
        
        if (builder.Length > 2)
        {
            builder.Remove(builder.Length - 2, 2);
        }
        
        builder.Append("]");
        
        return builder.ToString();
    }
    
    public static bool Contains<T>(this T[] array, T item)
    {
        // A null or empty array gives false instead of throwing.
        if (array == null || array.Length == 0)
        {
            return false;
        }
        
        foreach (T current in array)
        {
            if (current.Equals(item))
            {
                return true;
            }
        }
        
        return false;
    }

	public static Vector3 GetHorizontalForward(this Transform t)
	{
		Vector3 forward = t.forward;
		// The result is not normalized, so it gets shorter as the transform pitches up or down.
		forward.y = 0.0f;
		return forward;
	}
	
	public static Vector2 XZ(this Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}
	
	public static Vector2 XY(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
	
	public static Vector2 YZ(this Vector3 v)
	{
		return new Vector2(v.y, v.z);
	}
	
	public static Vector2 ScreenToGUIPoint(this Camera camera, Vector2 screenPoint)
	{
		// Divides by the GUI scale and flips y, because screen y grows upward and GUI y grows
		// downward. With retina on and a screen 768 high, the screen point (200,100) becomes
		// (100,334).
		return new Vector2(screenPoint.x / GUI.Scale, GUI.Height - screenPoint.y / GUI.Scale);
	}
    
    public static Vector2 WorldToGUIPoint(this Camera camera, Vector3 worldPoint)
    {
        // The depth that WorldToScreenPoint returns is lost when the point is turned into a
        // Vector2.
        return camera.ScreenToGUIPoint(camera.WorldToScreenPoint(worldPoint));
    }

}
