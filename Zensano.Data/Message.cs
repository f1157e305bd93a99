/*
 * Sealed pairing of a message key with an array of string arguments.
 */
namespace Zensano.Data
{
    public sealed class Message
    {
        public string Key { get; set; }

        public string[] Arguments { get; set; }
    }
}
