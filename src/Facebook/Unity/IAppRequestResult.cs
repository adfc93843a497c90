using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// App request result, defines public accessors that are exposed to
    /// the public interface.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request ID.
        /// </summary>
        string RequestID { get; }

        /// <summary>
        /// Gets the collection of users IDs specified in the request.
        /// </summary>
        IEnumerable<string> To { get; }
    }
}
