/*
 * Delivers queued replies to an INetCmdExec without any network. AddReply enqueues either a packet
 * or a plugin message, and Update drains the queue in first-in, first-out order, dispatching and
 * logging each entry. ExecLocal methods such as NetCmdPingPong's fill the queue, so their replies
 * reach the handler on the next Update. Update ignores both stream arguments, and the constructor
 * ignores the login packet.
 */
using System.Collections.Generic;

namespace MinoMex.Server
{
	public class NetCmdProcessorLocal : NetCmdProcessor
	{
		private struct QueueEntry
		{
			internal DataPacket m_Packet;
			
			internal CPluginMessage m_PluginMessage;
		}
		
		private Queue<NetCmdProcessorLocal.QueueEntry> m_Received = new Queue<NetCmdProcessorLocal.QueueEntry>(32);
		
		public NetCmdProcessorLocal(NetCmdLogin _Login)
		{
		}
		
		public override void Update(System.IO.Stream str, System.Net.Sockets.NetworkStream _RawStream, INetCmdExec exec)
		{
			while (this.m_Received.Count > 0)
			{
				NetCmdProcessorLocal.QueueEntry i = this.m_Received.Dequeue();
				// An entry with no packet is treated as a plugin message and goes to the
				// CPluginMessage overload of OnNetCmdPluginReply.
				if (i.m_Packet != null)
				{
					// Each entry is dequeued before it is executed. If Exec throws, that entry is
					// already gone and the entries behind it stay queued for a later Update.
					i.m_Packet.Exec(exec);
					CDralaviaDebug.Log("Received: " + i.m_Packet.ToString());
				}
				else
				{
					exec.OnNetCmdPluginReply(i.m_PluginMessage);
					CDralaviaDebug.Log("Received: " + i.m_PluginMessage.ToString());
				}
			}
		}
		
		public override void Abort()
		{
		}
		
		public void AddReply(DataPacket _Packet)
		{
			this.m_Received.Enqueue(new NetCmdProcessorLocal.QueueEntry
			{
				m_Packet = _Packet, 
				m_PluginMessage = null
			});
		}
		
		public void AddReply(CPluginMessage _PluginMessage)
		{
			this.m_Received.Enqueue(new NetCmdProcessorLocal.QueueEntry
			{
				m_Packet = null, 
				m_PluginMessage = _PluginMessage
			});
		}
	}
}
