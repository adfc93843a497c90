/*
 * Serializable wrapper that lets a string array be serialized as one object.
 */
using UnityEngine;

[System.Serializable]
public struct FileCacheData
{
    public string[] list;
}
