/*
 * Holds one mail's sender, receiver, id, topic, message, attachment and a completeness flag, and
 * turns it into byte buffers and back. A mail arrives in two steps: FromNetCmd fills the header
 * fields and leaves the mail incomplete, then FromNetCmdMailBody fills the message and attachment
 * and marks it complete. GetNetCmdMailHeader and GetNetCmdMailBody build the outgoing payloads in
 * the same string order those readers expect. Serialize and DeSerialize store the whole mail as
 * one record, so their field order has to stay in step.
 */
using System;
using System.IO;
using MinoMex;
using MinoMex.Server;
using UnityEngine;

public class CMail
{
    int m_SenderId = 0;
    int m_Receiver = 0;
    string m_MailId = string.Empty;
    /// <summary>
    /// True once a body has been applied, including the deleted-on-server case; the mail manager
    /// requests bodies again only for mails where this is false.
    /// </summary>
    bool m_Complete = false;

    string m_Sender = string.Empty;
    string m_Topic = string.Empty;
    string m_Message = string.Empty;
    string m_Attachment = string.Empty;

    public CMail()
    {
    }

    public string MailId
    {
        get { return m_MailId; }
        set { m_MailId = value; }
    }

    public int Receiver
    {
        get { return m_Receiver; }
        set { m_Receiver = value; }
    }

    public int SenderId
    {
        get { return m_SenderId; }
        set { m_SenderId = value; }
    }

    public string Sender
    {
        get { return m_Sender; }
        set { m_Sender = value; }
    }

    public string Topic
    {
        get { return m_Topic; }
        set { m_Topic = value; }
    }

    public string Message
    {
        get { return m_Message; }
        set { m_Message = value; }
    }

    public string Attachment
    {
        get { return m_Attachment; }
        set { m_Attachment = value; }
    }

    public bool Complete
    {
        get { return m_Complete; }
        set { m_Complete = value; }
    }

    // paste the mail header from netcmd to the class
    public void FromNetCmd(MinoMex.Server.NetCmdMailInfo _Msg)
    {
        m_MailId = _Msg.m_mailId;
        m_SenderId = _Msg.m_senderId;
        m_Sender = _Msg.m_sender;
        m_MailId = _Msg.m_mailId;
        // A header alone never makes the mail complete, so the manager still fetches its body.
        m_Complete = false;

        // The header payload carries only the topic string, the same layout that
        // GetNetCmdMailHeader writes.
        MemoryStream Buffer = new MemoryStream(_Msg.m_header);
        m_Topic = Buffer.ReadFromStreamString();
    }

    // paste the mail body from netcmd to the class
    public void FromNetCmdMailBody(byte[] _Body)
    {
        if (_Body != null && _Body.Length > 0)
        {
            // The body holds the message string followed by the attachment string, in the order
            // GetNetCmdMailBody writes them.
            MemoryStream Buffer = new MemoryStream(_Body);
            m_Message = Buffer.ReadFromStreamString();
            m_Attachment = Buffer.ReadFromStreamString();
        }
        else
        {
            // empty body from server indicates that mail has already been deleted
            m_Message = "ERROR: Mail already deleted from server!";
            m_Attachment = string.Empty;
        }
        // Set in both branches, so a mail the server has already deleted is not requested again.
        m_Complete = true;
    }

    // create the netcmd payload from class for later sending via network
    public byte[] GetNetCmdMailBody()
    {
        // Writes the body payload, message then attachment, that FromNetCmdMailBody reads back.
        MemoryStream Buffer = new MemoryStream();
        Buffer.WriteToStream(m_Message);
        Buffer.WriteToStream(m_Attachment);
        return Buffer.ToArray();
    }

    public byte[] GetNetCmdMailHeader()
    {
        MemoryStream Buffer = new MemoryStream();
        Buffer.WriteToStream(m_Topic);
        return Buffer.ToArray();
    }

    /// <summary>
    /// Writes the record as two ints, five strings and a bool; DeSerialize reads exactly this
    /// sequence, so a new field must be added to both at the same position.
    /// </summary>
    public void Serialize(MemoryStream _ms)
    {
        _ms.WriteToStream(m_SenderId);
        _ms.WriteToStream(m_Receiver);     
        _ms.WriteToStream(m_MailId);       
        _ms.WriteToStream(m_Sender);       
        _ms.WriteToStream(m_Topic);        
        _ms.WriteToStream(m_Message);       
        _ms.WriteToStream(m_Attachment);    
        _ms.WriteToStream(m_Complete);
    }

    /// <summary>
    /// Reads back the Serialize layout in order and expects the stream to be positioned at the
    /// start of one mail record.
    /// </summary>
    public void DeSerialize(MemoryStream _ms)
    {
        m_SenderId = _ms.ReadFromStreamInt();
        m_Receiver = _ms.ReadFromStreamInt();
        m_MailId = _ms.ReadFromStreamString();
        m_Sender = _ms.ReadFromStreamString();
        m_Topic = _ms.ReadFromStreamString();        
        m_Message = _ms.ReadFromStreamString();      
        m_Attachment = _ms.ReadFromStreamString();   
        m_Complete = _ms.ReadFromStreamBool();       
    }
}
