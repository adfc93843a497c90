using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// App link result, defines public accessors that are exposed to the public
    /// interface.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the url.
        /// </summary>
        string Url { get; }
        /// <summary>
        /// Gets the target url.
        /// </summary>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the ref.
        /// </summary>
        string Ref { get; }

        /// <summary>
        /// Gets the extras as a dictionary.
        /// </summary>
        IDictionary<string, object> Extras { get; }
    }
}
