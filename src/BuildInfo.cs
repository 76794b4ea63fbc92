/*
 * Holds version strings and a build number as a Unity asset.
 */
using UnityEngine;

public class BuildInfo : ScriptableObject
{
    public string longVersion;
    public string shortVersion;
    public int buildNumber;
}
