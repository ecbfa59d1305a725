/*
 * Names the three conditions a socket can be polled for: readable, writable or in error.
 */
namespace Dralavia.Net.Sockets
{
    public enum SelectMode
    {
        SelectRead,
        SelectWrite,
        SelectError
    }
}
