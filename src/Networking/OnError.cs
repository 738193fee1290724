namespace Networking
{
    /// <summary>
    /// A request failed; reason is the transport or HTTP error, error the body text.
    /// </summary>
    public delegate void OnError(string reason, string error);
}
