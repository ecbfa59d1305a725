/*
 * Loads a fixed set of XML data files at start-up, taking a copy from the persistent data folder
 * when one exists and the built-in resource otherwise, and stores each one by name with its CRC32
 * and length. UpdateFiles sends the name, CRC and length of every stored file to the server.
 * PluginMessageHandler takes the check reply and requests the contents of each file marked out of
 * date. When those contents arrive, it writes them to the persistent folder and updates the stored
 * entry in place. The callback passed to UpdateFiles is called with true, then cleared, once
 * nothing is outdated or the content reply is complete. GetXmlDocument parses a stored entry from
 * its path or from its bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// BalancingData manager
/// </summary>
public class CCCFileManager : CDralaviaManagerBase
{
	/// <summary>
	/// When true, files get no postfix and are read from built-in resources only, UpdateFiles skips
	/// the server check, and GetXmlDocument loads by path; OnAddManager reads this flag, so set it
	/// before the manager is added.
	/// </summary>
	public static bool AlwaysUseBuiltInData = false;
	
	/// <summary>
	/// Base names only; the postfix is appended before loading and lookup, e.g. GameplayEvents
	/// becomes the key GameplayEvents.lzf.bytes.
	/// </summary>
	public static string[] XmlFiles = new string[] 
	{ 
		"DynamicDataAgent",
		"GameplayEvents",
		"GlobalNotifications",
		"LocalDataStorage_Source", 
		"LocalDataStorage_Shapes_Source", 
		"LocalDataStorage_Player_Source",
		"LocalDataStorage_GlobalNotifications_Source",
		"LocalDataStorage_CPError_Source",
        "ProdOSGeneralConfig_Source",
	};

	public static CCCFileManager Instance
	{
		get { return s_Instance; }
	}
	
	public delegate void OnUpdateFinishedHandler(bool succeeded);
	
	// used for the callback after finishing checking the file versions
	private OnUpdateFinishedHandler m_OnUpdate;
	
	/// <summary>
	/// Keyed by the full filename including the postfix; every PreloadFiles call replaces the whole
	/// dictionary.
	/// </summary>
	private Dictionary<string, XmlFile> m_Files;
	
	public string m_FilePostfix;
	
	protected override void OnAddManager()
	{
		base.OnAddManager();
		m_FilePostfix = ".lzf.bytes";
		if(AlwaysUseBuiltInData)
			m_FilePostfix = string.Empty;
		if(CConnectionManager.Instance == null)
		{
			CDralaviaDebug.LogError("Connection Manager not ready");
		}
		else
		{
			CConnectionManager.Instance.AddPluginMessageHandler(new CNetObject.PluginMessageHandler(PluginMessageHandler));
		}

        // Instance is assigned before preloading, so it is already non-null while the files load.
        s_Instance = this;
        CDralaviaStopWatch.Start("PreloadFiles");
        PreloadFiles(XmlFiles);
        CDralaviaStopWatch.StopAndRemove("PreloadFiles");
	}

	protected override void OnRemoveManager()
	{
		s_Instance = null;
		base.OnRemoveManager();
	}
	
	/// <summary>
	/// A name that appears twice in fileStrings makes Dictionary.Add throw, because keys must be
	/// unique.
	/// </summary>
	public void PreloadFiles(string[] fileStrings)
	{
		m_Files = new Dictionary<string, XmlFile>();
		for(int i = 0; i < fileStrings.Length; i++)
		{
			CDralaviaDebug.Log("Preload: " + i	+ " : " + Convert.ToString(fileStrings[i]));
			XmlFile file = GetFile(fileStrings[i] + m_FilePostfix);
			m_Files.Add(file.Filename, file);
		}
	}
	
	/// <summary>
	/// Preloads only when nothing is loaded yet, so after OnAddManager has run, fileStrings is
	/// ignored. The handler is kept until the server replies, and a second call before that
	/// replaces it.
	/// </summary>
	public void UpdateFiles(string[] fileStrings, OnUpdateFinishedHandler handler)
	{
		CDralaviaStopWatch.Start("PreloadFiles");
		if(m_Files == null)
			PreloadFiles(fileStrings);	
		CDralaviaStopWatch.Stop("PreloadFiles");
		
		if(AlwaysUseBuiltInData)
		{
			CDralaviaDebug.LogWarning("Using built-in data");
			if(handler != null)
				handler(true);
			return;
		}
		
		CCCBalancingDataCheckRequest request = new CCCBalancingDataCheckRequest() ;
		// One entry per stored file, in dictionary enumeration order, carrying the CRC and length
		// computed locally.
		request.m_Files = new CCCBalancingNetworkFile[m_Files.Count];
		int i = 0;
		foreach(KeyValuePair<string, XmlFile> pair in m_Files)
		{
			request.m_Files[i] = new CCCBalancingNetworkFile();
			request.m_Files[i].Filename = pair.Value.Filename;
			request.m_Files[i].Crc = pair.Value.Crc32;
			request.m_Files[i].Length = pair.Value.Length;
			i++;
		}
		
		// Stored before Send so that the reply handler can find it.
		m_OnUpdate = handler;
		
		request.Send();
	}

	/// <summary>
	/// Looks the file up by base name plus postfix, so a name that was not preloaded throws
	/// KeyNotFoundException; forced built-in data is loaded from the path, anything else is parsed
	/// from the stored bytes as binary.
	/// </summary>
	public Dralavia.Xml.XmlDocument GetXmlDocument(string filename)
	{
		Dralavia.Xml.XmlDocument document = new Dralavia.Xml.XmlDocument();
		if(AlwaysUseBuiltInData)
		{
			document.Load(m_Files[filename + m_FilePostfix].Path);
		} 
		else
		{
			document.LoadBinary(m_Files[filename + m_FilePostfix].Content, true);
		}
		return document;
	}
	
	/// <summary>
	/// The CRC32 and length are computed from whichever bytes were read, local or built-in, so the
	/// check request describes exactly what is loaded.
	/// </summary>
	private XmlFile GetFile(string filename)
	{
		string path;
		bool isBuiltIn = true;
		byte[] fileContents = null;

		{			
			path = GetPathToLocalFile(filename);
			if(AlwaysUseBuiltInData == false && File.Exists(path))
			{
				isBuiltIn = false;
				fileContents = GetLocalFileContents(path);
			}
			else
			{
				path = GetPathToBuiltInFile(filename);
				CDralaviaDebug.Log("Filename: " + Convert.ToString(filename) + " Path: " + Convert.ToString(path));

				fileContents = GetBuiltInFileContents(path);
			}
		}
		
		CCrc32 crc32 = new CCrc32();
		crc32.update(fileContents);
		return new XmlFile(path, filename, isBuiltIn, crc32.getCrc(), fileContents, fileContents.Length);
	}
	
	private string GetPathToLocalFile(string filename)
	{
		// In the editor the local copy gets an editor- prefix, e.g.
		// persistentDataPath/editor-GameplayEvents.lzf.bytes, which keeps editor files apart from
		// player files in the same folder.
		return Application.persistentDataPath + (CDralaviaAppInfo.IsInEditor()? "/editor-" : "/") +  filename;
	}
	
	private string GetPathToBuiltInFile(string filename)
	{
		return CDralaviaFileLoader.GetInstance().GetAbsoluteResourcesPath() + "Xml/" + filename;
	}
	
	private byte[] GetLocalFileContents(string path)
	{
		return File.ReadAllBytes(path);
	}

	private byte[] GetBuiltInFileContents(string path)
	{
		CDralaviaDebug.Log("Try loading: " + path);
		TextAsset documentData = CDralaviaFileLoader
			.GetInstance()
			.LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.Default, path, typeof(TextAsset));

		if(documentData == null)
		{
			CDralaviaDebug.LogError("Did not found file: " + path);
		}
		
		return documentData.bytes;
	}
	
	/// <summary>
	/// Only messages of the ExchangeShapeTeaser plugin are handled; any other type from that plugin
	/// is ignored.
	/// </summary>
	public void PluginMessageHandler(CPluginMessage msg)
	{
		if(msg.m_PluginId == (int)CConnectionPlugin.PluginIds.ExchangeShapeTeaser)
		{
			if(msg.m_Type == CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RE_FileCheck)
			{
				CCCBalancingDataCheckReply reply = (CCCBalancingDataCheckReply) msg;
					
				CCCBalancingDataContentRequest request = new CCCBalancingDataContentRequest();
				List<CCCBalancingNetworkFile> list = new List<CCCBalancingNetworkFile>();
				// The filenames of these outdated entries are all that the content request
				// carries.
				for(int i = 0; i < reply.m_Files.Length; i++)
				{
					if(!reply.m_Files[i].UpToDate)
					{
						list.Add(reply.m_Files[i]);
					}
				}
				
				request.m_Files = list.ToArray();
				// When nothing is outdated, no request is sent and the callback fires right away
				// with true.
				if(request.m_Files.Length != 0)
				{
					request.Send();
				}
				else
				{
					if(m_OnUpdate != null)
						m_OnUpdate(true);
					m_OnUpdate = null;
				}
			}
			else if(msg.m_Type == CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RE_FileContents)
			{
				CCCBalancingDataContentReply advancedReply = (CCCBalancingDataContentReply) msg;
				// Only a completed large reply is applied; an incomplete delivery has no effect
				// here.
				if(advancedReply.m_Completed)
				{
					CDralaviaDebug.Log("CCCBalancingDataContentReply");
					foreach(CCCBalancingNetworkFile file in advancedReply.m_Files)
					{
						XmlFile localFile;
						// A file that was not preloaded is logged and skipped, so nothing is
						// written for it.
						if(file.Filename == null || !m_Files.TryGetValue(file.Filename, out localFile))
						{
							CDralaviaDebug.LogError("Unknown file in reply: " + Convert.ToString(file.Filename));
							continue;
						}

						string pathToLocalFile = GetPathToLocalFile(file.Filename);
						// Saved to the persistent path first, so GetFile prefers this copy over
						// the built-in resource on the next start.
						File.WriteAllBytes(pathToLocalFile, file.Content);

						CCrc32 crc32 = new CCrc32();
						crc32.update(file.Content);
						
						// The entry is updated in place, so later GetXmlDocument calls parse the
						// new bytes and the next UpdateFiles sends the new CRC.
						localFile.BuiltIn = false;
						localFile.Content = file.Content;
						localFile.Crc32 = crc32.getCrc();
						localFile.Length = file.Content.Length;
						localFile.Path = pathToLocalFile;
					}
					
					if(m_OnUpdate != null)
						m_OnUpdate(true);
					m_OnUpdate = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Per-file record holding where the bytes came from, the dictionary key, and the CRC32 and
	/// length of Content.
	/// </summary>
	public class XmlFile
	{
		public bool BuiltIn;
		public string Path;
		public string Filename;
		public long Crc32;
		public int Length;
		public byte[] Content;
		
		public XmlFile(string _p, string _f, bool _b, long crc, byte[] c, int length)
		{
			BuiltIn = _b;
			Path = _p;
			Crc32 = crc;
			Length = length;
			Filename = _f;
			Content = c;
		}
	}

	private static CCCFileManager s_Instance = null;
}
