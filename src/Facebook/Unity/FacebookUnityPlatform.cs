namespace Facebook.Unity
{
    /// <summary>
    /// Represents a platform where the Facebook SDK is running.
    /// </summary>
    public enum FacebookUnityPlatform
    {
        /// <summary>
        /// Unknown comes first, so it is the enum's default value.
        /// </summary>
        Unknown, // e.g. editor
        Android,
        IOS,
        WebGL,
        WebPlayer,
    }
}
