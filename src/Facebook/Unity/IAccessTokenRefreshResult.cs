namespace Facebook.Unity
{
    /// <summary>
    /// Access token refresh result, defines public accessors that are exposed to
    /// the public interface.
    /// </summary>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// Gets the access token.
        /// </summary>
        AccessToken AccessToken { get; }
    }
}
