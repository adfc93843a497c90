namespace Facebook.Unity
{
    /// <summary>
    /// Represents commonly used http methods.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// GET is the zero value, so an unset HttpMethod means GET.
        /// </summary>
        GET,
        POST,
        DELETE,
    }
}
