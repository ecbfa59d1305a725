using System;
using System.IO;

/// <summary>
/// Class used to take logged entries and write them to a file
/// </summary>
public class CDralaviaLogFileManager : CDralaviaManagerBase
{
    // Member Variables
    private FileStream m_FileStream;
    private StreamWriter m_StreamWriter;
    
        
    /// <summary>
    /// constructor
    /// </summary>
    public CDralaviaLogFileManager()
        : base()
    {
    }
  
    /// <summary>
    /// Called when manager is added to the control
    /// </summary>
    protected override void OnAddManager()
    {
        //Open a stream to the file so we're ready to write out changes when ever

        string file = "/log-release.txt";
        if( CDralaviaAppInfo.IsInEditor() )
        {
            file = "/log-release-editor.txt";
        }

        // FileMode.Create clears the previous run's log on every start. FileShare.Read lets other
        // readers open the file while it is being written.
        m_FileStream = new FileStream( UnityEngine.Application.persistentDataPath + file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
        m_StreamWriter = new StreamWriter( m_FileStream );

        // Add our callback
        CDralaviaDebug.AddLogEvent(new CDralaviaDebug.OnLogDelegate(Log));

        
        Log("Startup Date: " + System.DateTime.Now.ToString("yyyy-MM-dd--HH-mm-ss"), CDralaviaLogType.Default, CDralaviaLogLevel.Debug);

    }

    /// <summary>
    /// Called when manager is removed from the control
    /// </summary>
    protected override void OnRemoveManager()
    {
        // This unsubscribes even though it is a new delegate instance, because delegate equality
        // matches on target and method.
        CDralaviaDebug.RemoveLogEvent(new CDralaviaDebug.OnLogDelegate(Log));
        m_FileStream.Close();
    }

    /// <summary>
    /// Called every frame to update the manager
    /// </summary>
    /// <param name="aTimeElapsed">Time since last update call</param>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
    }


    /// <summary>
    /// Record this log event, one write at a time
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="logType"></param>
    /// <param name="logLevel"></param>
    public void Log(object obj, CDralaviaLogType logType, CDralaviaLogLevel logLevel)
    {
        string str;
        if( obj != null )
        {
            // The timestamp is left-padded to 12, the type to 15, and the level right-aligned in
            // 8, so the columns line up.
            str = string.Format("[{0,-12}][{1,-15}] {2, 8}: {3}", System.DateTime.Now.ToString("HH:mm:ss.ffff"), logType, logLevel, obj.ToString());
        }
        else
        {
            // A null entry is written as a bare "null", with no timestamp, type or level.
            str = "null";
        }
        m_StreamWriter.WriteLine(str);
        // Since we will periodically just lose power and reboot, flush it. It's not in a hot path, so it should be OK
        m_StreamWriter.Flush();

        // Limit the log size to 5MB. If at the end of log writing the file is bigger than this, then
        // stop logging to the file.
        if (m_StreamWriter.BaseStream.Position > 5 * 1024 * 1024)
        {
            // Checked after the write, so the file can pass 5242880 bytes by one entry. Later
            // entries are dropped, but the stream stays open until the manager is removed.
            CDralaviaDebug.RemoveLogEvent(new CDralaviaDebug.OnLogDelegate(Log));
        }
    }
    
}
