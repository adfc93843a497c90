namespace Facebook.Unity
{
    /// <summary>
    /// Callback type that will be called when the Unity SDK is resumed or
    /// paused by Facebook's SDK.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
