/*
 * Holds the build's version string and timestamp as static read-only values.
 */
using UnityEngine;

public static class BundleInfo {

	public static readonly string version = "1.0.19";
	public static readonly string timeStamp = "04/20/2015";
}
