/*
 * Pairs a success flag with a message describing an operation's outcome.
 */
namespace Norreren
{
    public sealed class HostsFixResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
