/*
 * Base for processors, declaring only an update pass and an abort.
 */
namespace MinoMex.Server
{
	public abstract class NetCmdProcessor
	{
		public abstract void Update(System.IO.Stream str, System.Net.Sockets.NetworkStream _RawStream, INetCmdExec exec);
		public abstract void Abort();
	}
}
