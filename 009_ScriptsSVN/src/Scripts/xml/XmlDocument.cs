/*
 * Loads an XML tree from a Resources text asset, a string or a binary byte form that may be
 * LZF-compressed with an MD5 prefix, and parses it either on the calling thread or on a
 * thread-pool worker. With async parsing, the load methods create m_DoneEvent and queue Worker or
 * BinaryWorker. The worker stores the root or m_Error, signals the event, then calls m_OnParsed on
 * the worker thread. DocumentElement and GetElementsByTagName block on that event, so some load
 * call must come first or m_DoneEvent is still null.
 */
using System;
using System.Threading;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Dralavia.Xml
{
    public class XmlDocument
    {
        private static bool m_bUseAsyncParse = true;
        private static bool m_bUseBinaryWithHash;
        
        /// <summary>
        /// Instance flags copy the static switches when the object is built, so changing
        /// UseAsyncParse or UseBinaryWithHash later affects only newer documents.
        /// </summary>
        private bool m_bAsyncParse = m_bUseAsyncParse;
        private bool m_bBinaryHasHash = m_bUseBinaryWithHash;

        private XmlElement m_Root;
        private string m_StringBuffer;
        private byte[] m_ByteBuffer;
        private bool m_bCompressed;
        private ManualResetEvent m_DoneEvent;
        private Action<XmlDocument> m_OnParsed;
        private Exception m_Error;
        
        public static bool UseBinaryWithHash
        {
            get { return m_bUseBinaryWithHash; }
            set { m_bUseBinaryWithHash = value; }
        }

        public static bool UseAsyncParse
        {
            get { return m_bUseAsyncParse; }
            set { m_bUseAsyncParse = value; }
        }
        
        public XmlDocument()
        {
        }

        public XmlDocument(Action<XmlDocument> _OnParsed)
        {
            m_OnParsed = _OnParsed;
        }

        public XmlDocument(string _Path, Action<XmlDocument> _OnParsed)
        {
            // The callback is stored before Load so an async worker can already see it when it
            // finishes.
            m_OnParsed = _OnParsed;
            Load(_Path);
        }
        
        public XmlDocument(string _Path)
        {
            Load(_Path);
        }

        public XmlElement DocumentElement
        {
            get
            {
                if (m_bAsyncParse)
                {
                    // The zero-timeout poll only decides whether to log; the next wait blocks with
                    // no timeout until the worker signals.
                    if (!m_DoneEvent.WaitOne(0))
                    {
                        CDralaviaDebug.LogWarning("DocumentElement called but not ready yet. WAITING");
                    }
                    m_DoneEvent.WaitOne();
                }
                return m_Root;
            }
        }

        public bool HasErrors()
        {
            return m_Error != null;
        }

        public void LoadBinary(byte[] data, bool compressed)
        {
            m_bCompressed = compressed;
            // Synchronous decompression happens here only when parsing is not async. Otherwise
            // m_bCompressed hands the job to BinaryWorker, which is also the only place the MD5
            // prefix is compared.
            if (compressed && !m_bAsyncParse)
            {
                // Layout with hash: bytes 0-15 MD5, bytes 16-19 int32 uncompressed size, payload
                // from 20. Without hash: size at 0-3, payload from 4.
                int bufferSize = BitConverter.ToInt32(data, m_bBinaryHasHash ? 16 : 0);
                byte[] outputData = new byte[bufferSize];
                int ucsize = (new Lzf.LZF()).Decompress(data, data.Length, m_bBinaryHasHash ? 20u : 4u, outputData, outputData.Length);
                if (ucsize != bufferSize)
                {
                    CDralaviaDebug.LogError("LZF-Buffer size mismatch! Got: " + ucsize + " Expected: " + bufferSize);
                }
                // A size mismatch is only logged; parsing still goes on with the output buffer.
                data = outputData;
            }
            LoadXmlBinary(data);
        }

        public void Load(string _Path, bool binary, bool compressed)
        {
            TextAsset asset = null;
            asset = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.Resources, _Path, typeof(TextAsset));
            if (binary)
            {
                LoadBinary(asset.bytes, compressed);
            }
            else
            {
                m_StringBuffer = CDralaviaFileLoader.TrimXMLText(asset.text);
                LoadXml();
            }
        }

        public void Load(string _Path)
        {
            Load(_Path, false, false);
        }

        public void LoadXml()
        {
            if (m_bAsyncParse)
            {
                m_DoneEvent = new ManualResetEvent(false);
                // LoadXml without arguments parses whatever m_StringBuffer already holds, normally
                // text set by Load.
                ThreadPool.QueueUserWorkItem(new WaitCallback(Worker), m_DoneEvent);
            }
            else
            {
                m_Root = XmlParser.ParseDocument(ref m_StringBuffer) as XmlElement;
                m_StringBuffer = null;
            }
        }

        public void LoadXmlBinary(byte[] _BinaryData)
        {
            if (m_bAsyncParse)
            {
                m_ByteBuffer = _BinaryData;
                m_DoneEvent = new ManualResetEvent(false);
                ThreadPool.QueueUserWorkItem(new WaitCallback(BinaryWorker), m_DoneEvent);   
            }
            else
            {
                m_Root = XmlBinaryParser.ParseDocument(_BinaryData) as XmlElement;
            }
        }

        public void BinaryWorker(object _Obj)
        {
            ManualResetEvent doneEvent = (ManualResetEvent)_Obj;
            try
            {
                if (m_bCompressed)
                {
                    int bufferSize = 0;
                    // The default offset is 4, for the unhashed layout where only the size
                    // precedes the payload.
                    uint offset = 4;
                    if (m_bBinaryHasHash)
                    {
                        bufferSize = BitConverter.ToInt32(m_ByteBuffer, 16);
                        offset = 20;
                        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                        // The hash covers the compressed payload from byte 20 to the end. It is
                        // compared with the first 16 bytes, the length of an MD5 digest.
                        byte[] hash = md5.ComputeHash(m_ByteBuffer, (int)offset, m_ByteBuffer.Length - 20);
                        for (int i = 0, c = hash.Length; i < c; ++i)
                        {
                            if (hash[i] != m_ByteBuffer[i])
                            {
                                CDralaviaDebug.LogError("Binary xml hash does not match!");
                                m_Error = new Exception("Hash does not match!");
                                break;
                            }
                        }
                    }
                    else
                    {
                        bufferSize = BitConverter.ToInt32(m_ByteBuffer, 0);
                    }

                    // On a hash mismatch, decompression and parsing are both skipped and m_Root
                    // stays null.
                    if (!HasErrors())
                    {
                        byte[] outputData = new byte[bufferSize];
                        int ucsize = (new Lzf.LZF()).Decompress(m_ByteBuffer, m_ByteBuffer.Length, offset, outputData, outputData.Length);
                        if (ucsize != bufferSize)
                        {
                            CDralaviaDebug.LogError("LZF-Buffer size mismatch! Got: " + ucsize + " Expected: " + bufferSize);
                            m_Error = new Exception("LZF-Buffer size mismatch! Got: " + ucsize + " Expected: " + bufferSize);
                        }
                        // After a size mismatch the buffer is still replaced, but the error makes
                        // the parse below skip it.
                        m_ByteBuffer = outputData;
                    }
                }
            
                if (!HasErrors())
                {
                    m_Root = XmlBinaryParser.ParseDocument(m_ByteBuffer) as XmlElement;
                }
                m_ByteBuffer = null;
                // The event is set on success and in the catch, so threads blocked in
                // DocumentElement are always released.
                doneEvent.Set();
            }
            catch (Exception e)
            {
                m_Error = e;
                doneEvent.Set();
            }

            // The callback runs on the pool thread after the event is set, even when parsing
            // failed, so it should check HasErrors. A thread waiting on the event may run at the
            // same time.
            if (m_OnParsed != null)
            {
                m_OnParsed(this);
            }
        }

        public void Worker(object _Obj)
        {
            ManualResetEvent doneEvent = (ManualResetEvent)_Obj;
            try
            {
                m_Root = XmlParser.ParseDocument(ref m_StringBuffer) as XmlElement;
            }
            catch (Exception e)
            {
                m_Error = e;
            }
            // The string is released even after a failed parse.
            m_StringBuffer = null;
            doneEvent.Set();

            if (m_OnParsed != null)
            {
                m_OnParsed(this);   
            }
        }

        public void LoadXml(string _XmlString)
        {
            if (m_bAsyncParse)
            {
                m_DoneEvent = new ManualResetEvent(false);
                m_StringBuffer = _XmlString;
                ThreadPool.QueueUserWorkItem(new WaitCallback(Worker), m_DoneEvent);
            }
            else
            {
                m_StringBuffer = _XmlString;
                m_Root = XmlParser.ParseDocument(ref m_StringBuffer) as XmlElement;
                m_StringBuffer = null;
            }
        }

        public XmlNodeList GetElementsByTagName(string _Name)
        {
            if (m_bAsyncParse)
            {
                if (!m_DoneEvent.WaitOne(0))
                {
                    CDralaviaDebug.LogWarning("GetElementsByTagName called but not ready yet. WAITING");
                }
                m_DoneEvent.WaitOne();
            }
            // A failed or empty parse leaves m_Root null, and the caller gets an empty list.
            if (m_Root != null)
            {
                return m_Root.GetElementsByTagName(_Name);
            }
            else
            {
                var nodeList = new XmlNodeList();
                return nodeList;
            }
        }

        public void Save(string _Path)
        {
            string header = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
            // Reading DocumentElement waits for an async parse; if parsing failed it is null and
            // ToXmlString throws. Encoding.UTF8 makes File.WriteAllText write a byte-order mark
            // before the header.
            File.WriteAllText(_Path, header + DocumentElement.ToXmlString(), Encoding.UTF8);
        }

        public XmlElement CreateElement(string _ElemName)
        {
            // The element has no parent and is not added to this document; the caller has to
            // attach it. Text starts as an empty string rather than null.
            XmlElement elem = new XmlElement(null);
            elem.Name = _ElemName;
            elem.Text = string.Empty;
            return elem;
        }

        public XmlAttribute CreateAttribute(string _AttrName)
        {
            // Like CreateElement, the attribute is detached and its Text starts empty.
            XmlAttribute attr = new XmlAttribute(null);
            attr.Name = _AttrName;
            attr.Text = string.Empty;
            return attr;
        }
    }
}
