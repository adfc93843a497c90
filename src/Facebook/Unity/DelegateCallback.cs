namespace Facebook.Unity
{
    /// <summary>
    /// Callback type for completion handler.
    /// </summary>
    /// <param name="result">Result is null in timeout/cancel case. sometimes, only subset
    /// of result values available. e.g. permission signed request is not always available.</param>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
