/*
 * An empty internal class with no members.
 */
using System.Net.Sockets;

internal class CWebViewCookie
{
}
