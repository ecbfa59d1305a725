/*
 * Receives framed, AES-encrypted packets from a stream on a background thread and hands them to
 * the caller's thread. The first Update call stores the streams and starts a thread that runs
 * Updater, which calls Read in a loop. Read fills a 64 KiB buffer, splits it into frames,
 * reassembles multi-frame large packets, and queues deserialized DataPacket objects under m_Lock.
 * Each later Update drains that queue, executes the packets, and rethrows any exception the
 * reading thread stored under m_ErrorLock. Abort clears the flags so the loop stops after its
 * current Read.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace MinoMex.Server
{
    public class NetCmdProcessorRemote : NetCmdProcessor
    {
        /// <summary>
        /// Bytes of large-packet payload gathered so far in m_LargeBuffer; reset to 0 once a whole
        /// large packet has been deserialized.
        /// </summary>
        int m_LargeSize = 0;
        /// <summary>
        /// Receive buffer; the unread bytes lie between m_BufferPos and m_BufferEnd.
        /// </summary>
        byte[] m_Buffer = new byte[65536];
        byte[] m_LargeBuffer = new byte[65536];
        /// <summary>
        /// Holds the decrypted large packet, with the 16 header bytes at index 0 and the decrypted
        /// body from index 16; internal so other code of the assembly can read it.
        /// </summary>
        internal byte[] m_DecBuffer = new byte[65536];

        int m_BufferPos = 0;
        int m_BufferEnd = 0;
        /// <summary>
        /// First 16 bytes of a large packet after decryption: byte 0 is the packet type, and bytes
        /// 1 to 4 are the payload length, least significant byte first.
        /// </summary>
        byte[] m_LargeHeader = new byte[16];
        Stream m_SslStream = null;
        NetworkStream m_RawStream = null;
        /// <summary>
        /// Guards m_Received, which the reading thread fills and Update drains.
        /// </summary>
        object m_Lock = new object();

        /// <summary>
        /// Guards m_ContinueReading together with m_CatchedException, so Update sees both from the
        /// same failure.
        /// </summary>
        object m_ErrorLock = new object();

        volatile bool m_ContinueReading = true;
        bool m_ReadStarted = false;
        Queue<DataPacket> m_Received = null;

        volatile Exception m_CatchedException = null;

        Thread m_ReadingThread;

        private IBufferedCipher m_EncryptCipher;
        private IBufferedCipher m_DecryptCipher;
        /// <summary>
        /// Counts bytes passed through m_DecryptCipher; Read adds to it, and the setter lets other
        /// code add its own count.
        /// </summary>
        private int m_DecryptedBytes;

        public IBufferedCipher EncryptCipher
        {
            get
            {
                return m_EncryptCipher;
            }
        }
        public IBufferedCipher DecryptCipher
        {
            get
            {
                return m_DecryptCipher;
            }
        }

        /// <summary>
        /// True until the first read returns data; only that data is checked for the leading
        /// marker.
        /// </summary>
        private bool firstData = true;

        public int DecryptedBytes
        {
            get
            {
                return m_DecryptedBytes;
            }
            set
            {
                m_DecryptedBytes = value;
            }
        }

        public NetCmdProcessorRemote(NetCmdLogin _Login)
        {
            // Both ciphers use the same key and IV from the login command. A failed Init is only
            // logged, which leaves that cipher uninitialised.
            GenerateDecryptCipher(_Login.m_Key, _Login.m_IV);
            GenerateEncryptCipher(_Login.m_Key, _Login.m_IV);
        } // NetCmdProcessorRemote Constructor

        private void GenerateEncryptCipher(byte[] _Key, byte[] _IV)
        {
            KeyParameter key = ParameterUtilities.CreateKeyParameter("AES", _Key);
            ICipherParameters cipherParameters = new ParametersWithIV(key, _IV);
            // With NoPadding, every input to ProcessBytes must be a multiple of 16 bytes, so Read
            // pads sizes to 16.
            m_EncryptCipher = CipherUtilities.GetCipher("AES/CBC/NoPadding");
            try
            {
                m_EncryptCipher.Init(true, cipherParameters);
            }
            catch (Exception e)
            {
                CDralaviaDebug.LogError("AES failed initialisation - " + e);
            }
        }

        private void GenerateDecryptCipher(byte[] _Key, byte[] _IV)
        {
            KeyParameter key = ParameterUtilities.CreateKeyParameter("AES", _Key);
            ICipherParameters cipherParameters = new ParametersWithIV(key, _IV);
            m_DecryptCipher = CipherUtilities.GetCipher("AES/CBC/NoPadding");
            try
            {
                m_DecryptCipher.Init(false, cipherParameters);
            }
            catch (Exception e)
            {
                CDralaviaDebug.LogError("AES failed initialisation - " + e);
            }
        }

        /// <summary>
        /// Runs on the reading thread. Any exception from Read, including the IOException for a
        /// closed connection, ends the loop and is stored for Update to rethrow.
        /// </summary>
        public void Updater()
        {
            while (m_ContinueReading)
            {
                try
                {
                    Read();
                }
                catch (Exception e)
                {
                    lock (m_ErrorLock)
                    {
                        m_ContinueReading = false;
                        m_CatchedException = e;
                    }
                }
            }
        }

        /// <summary>
        /// Call this repeatedly from one thread. The first call, or the first call after an abort,
        /// starts the reading thread; packets are executed here, on the caller's thread, in the
        /// order Read queued them.
        /// </summary>
        public override void Update(Stream str, NetworkStream _RawStream, INetCmdExec exec)
        {
            if (!m_ReadStarted)
            {
                m_ReadStarted = true;
                m_SslStream = str;
                m_RawStream = _RawStream;
                m_RawStream.ReadTimeout = 50000;
                m_ContinueReading = true;
                m_Received = new Queue<DataPacket>();

                m_ReadingThread = new Thread(Updater);
                m_ReadingThread.Start();
            }

            lock (m_Lock)
            {
                while (m_Received.Count > 0)
                {
                    DataPacket packet = m_Received.Dequeue();
                    if (m_ReadStarted) packet.Exec(exec);
                    CDralaviaDebug.Log("Received: " + packet.ToString());
                }
            }

            lock (m_ErrorLock)
            {
                // Once reading has stopped, the flags are reset so the next Update starts a new
                // reading thread; a stored exception is logged and rethrown to the caller.
                if (!m_ContinueReading)
                {
                    Abort_();
                    if (m_CatchedException != null)
                    {
                        CDralaviaDebug.LogError("Exception during read: " + m_CatchedException.ToString());

                        throw m_CatchedException;
                    }
                }
            }
        }
        public override void Abort()
        {
            AbortThread();
        }
        
        /// <summary>
        /// Takes m_Lock and then m_ErrorLock, so the abort cannot interleave with Update draining
        /// the queue or checking for an error.
        /// </summary>
        private void AbortThread()
        {   
            CDralaviaDebug.Log("Aborting network thread");

            lock (m_Lock)
            {
                lock (m_ErrorLock)
                {
                    Abort_();
                }
            }

            CDralaviaDebug.Log("Done");
        }

        /// <summary>
        /// Callers hold m_ErrorLock. The reading thread sees the volatile m_ContinueReading and
        /// leaves its loop after the current Read returns or throws.
        /// </summary>
        private void Abort_()
        {
            m_SslStream = null;
            m_ReadStarted = false;
            m_ContinueReading = false;
        }

        public void Read()
        {
            Int32 numBytes = 0;
            // All buffered bytes are consumed, so the read restarts at index 0 and may fill the
            // whole buffer.
            if (m_BufferPos == m_BufferEnd)
            {
                m_BufferPos = 0;
                m_BufferEnd = m_SslStream.Read(m_Buffer, 0, m_Buffer.Length);
                numBytes = m_BufferEnd;
            }
            else
            {
                // When fewer than 1000 bytes are free at the end, the unread tail is moved to
                // index 0 before reading more, so an incomplete frame has room to grow.
                if (m_Buffer.Length - m_BufferEnd < 1000)
                {
                    Buffer.BlockCopy(m_Buffer, m_BufferPos, m_Buffer, 0, m_BufferEnd - m_BufferPos);
                    m_BufferEnd -= m_BufferPos;
                    m_BufferPos = 0;
                }
                numBytes = m_SslStream.Read(m_Buffer, m_BufferEnd, m_Buffer.Length - m_BufferEnd);
                m_BufferEnd += numBytes;
            }

            // A read of 0 bytes means the stream has ended; the exception ends Updater's loop.
            if (numBytes == 0)
            {
                throw new IOException("Connection closed by remote host");
            }

            // Only the first data is checked. When it starts with the four marker bytes, five
            // bytes are skipped before framing begins; otherwise the data is parsed as it is.
            if (firstData && m_BufferPos != m_BufferEnd)
            {
                firstData = false;
                // 22 3 1 removed when reading data from connection
                byte[] magicSSLHeader = new byte[] { 22, 3, 1, 0 };
                bool ok = false;
                int k = 0;
                for (int j = m_BufferPos; j < m_BufferEnd; j++)
                {
                    if (m_Buffer[j] != magicSSLHeader[k])
                    {
                        break;
                    }
                    else
                    {
                        k++;
                        if (k == magicSSLHeader.Length)
                        {
                            ok = true;
                            break;
                        }
                    }
                }
                if (ok)
                {
                    m_BufferPos += 5;
                }
            }

            // Each frame is a type byte followed by a one- or two-byte size. A first size byte
            // below 128 is the size itself; otherwise size = (b1 - 128) * 256 + b2 + 128, e.g. b1
            // = 129 and b2 = 16 give 256 + 16 + 128 = 400. The size is then padded to 16, and the
            // loop stops at an incomplete frame, leaving it for the next Read.
            while (m_BufferPos + 3 < m_BufferEnd)
            {
                int size = (int)m_Buffer[m_BufferPos + 1];
                if (size >= 128)
                {
                    size = (size - 128) * 256 + (int)m_Buffer[m_BufferPos + 2] + 128;
                }
                size = DataPacket.GetPaddedSize(size, 16);
                if (m_BufferPos + 2 + ((size < 128) ? 0 : 1) + size > m_BufferEnd)
                {
                    break;
                }

                // Type 255 marks a fragment of a large packet; fragments are appended to
                // m_LargeBuffer until the length in their decrypted header is reached.
                if (m_Buffer[m_BufferPos] == 255)
                {
                    Buffer.BlockCopy(m_Buffer, m_BufferPos + 2 + ((size < 128) ? 0 : 1), m_LargeBuffer, m_LargeSize, size);
                    m_LargeSize += size;

                    if (m_LargeSize >= 16)
                    {
                        // The first 16 bytes are decrypted exactly once, in the fragment that
                        // takes m_LargeSize to 16 or beyond. The cipher keeps its chaining state
                        // between calls, so each block must be processed once and in order.
                        if (m_LargeSize - size < 16)
                        {
                            int headerLen = DecryptCipher.ProcessBytes(m_LargeBuffer, 0, 16, m_LargeHeader, 0);
                            DecryptedBytes += headerLen;
                        }

                        int realSize = 0;
                        for (int j = 0; j < 4; j++)
                        {
                            realSize |= ((int)m_LargeHeader[j + 1]) << (j * 8);
                        }

                        // The packet is whole when realSize bytes follow the 5-byte header.
                        // Example: realSize = 100 needs 105 bytes, and 105 - 16 = 89 body bytes
                        // remain to decrypt, padded to 16. When realSize + 5 is 16 or less, the
                        // header block already covers everything.
                        if (m_LargeSize >= realSize + 5)
                        {
                            int largeToRead = realSize + 5 - 16;
                            if (largeToRead > 0)
                            {
                                largeToRead = DataPacket.GetPaddedSize(largeToRead, 16);
                            }
                            else
                            {
                                largeToRead = 0;
                            }
                            Array.Copy(m_LargeHeader, 0, m_DecBuffer, 0, 16);
                            int bodyLen = DecryptCipher.ProcessBytes(m_LargeBuffer, 16, largeToRead, m_DecBuffer, 16);
                            DecryptedBytes += bodyLen;

                            // Passes m_LargeBuffer at offset 5 with the flag true; the decrypted
                            // copy of the packet is in m_DecBuffer.
                            DataPacket packet = NetCmdDeserializer.Deserialize(m_LargeHeader[0], m_LargeBuffer, 5, realSize, true, this);
                            if (packet != null)
                            {
                                lock (m_Lock)
                                {
                                    m_Received.Enqueue(packet);
                                }
                            }
                            m_LargeSize = 0;
                        }
                    }
                }
                else
                {
                    // Small frames are passed with the flag false and are not decrypted here.
                    DataPacket packet = NetCmdDeserializer.Deserialize(m_Buffer[m_BufferPos], m_Buffer, m_BufferPos + 2 + ((size < 128) ? 0 : 1), size, false, this);
                    if (packet != null)
                    {
                        lock (m_Lock)
                        {
                            m_Received.Enqueue(packet);
                        }
                    }
                }

                // Skips the 2- or 3-byte frame header and the padded payload.
                m_BufferPos += 2 + ((size < 128) ? 0 : 1) + size;
            }
        }
    }
}
