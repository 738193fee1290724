namespace Networking
{
    /// <summary>
    /// A request ended well; response is the body text.
    /// </summary>
    public delegate void OnSuccess(string response);
}
