/*
 * Keeps the player's mail in an inbox, a box of sent mail and a box of unsent mail. OnAddManager
 * publishes the static instance and registers OnMailInfo and OnMailText with the connection
 * manager; OnRemoveManager unregisters them. Each arriving header is stored as an incomplete inbox
 * mail and its id goes into a pending set. OnUpdateManager then polls on a timer for the bodies of
 * a limited number of pending ids. OnMailText fills the body, drops the id and reports status 1 to
 * the server. SendMail files a mail by send result, and Serialize/DeSerialize save the three boxes
 * and rebuild the pending set after load.
 */
using System.IO;
using System.Collections.Generic;
using MinoMex;
using MinoMex.Server;
using UnityEngine;

public class CMailManager : CDralaviaManagerBase
{
    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null while the manager is
    /// not added.
    /// </summary>
    static CMailManager m_Instance = null;

    /// <summary>
    /// Countdown in seconds to the next body poll; it starts at 0, so the first update polls at
    /// once.
    /// </summary>
    float m_fMailRecheckInterval = 0;
    /// <summary>
    /// Ids of inbox mails whose body has not arrived; a set, so a header that arrives twice adds
    /// only one request.
    /// </summary>
    HashSet<string> m_IncompleteMails = new HashSet<string>();
    CMailStorage m_InBox = new CMailStorage();
    CMailOutBox m_SendBox = new CMailOutBox();
    CMailOutBox m_OutBox = new CMailOutBox();
    /// <summary>
    /// Cap on body requests sent per poll.
    /// </summary>
    int m_MaxMailRequestsPerUpdate = 3;



    public CMailManager()
    {
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();
        m_Instance = this;

        // The handlers need the connection manager to exist already; without it the error is only
        // logged and no mail is received.
        if (CConnectionManager.Instance != null)
        {
            CConnectionManager.Instance.AddMailInfoHandler(OnMailInfo);
            CConnectionManager.Instance.AddMailTextHandler(OnMailText);
        }
        else
        {
            CDralaviaDebug.LogError("CConnectionManager must be added before CMailManager can be added!");
        }
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();

        if (CConnectionManager.Instance != null)
        {
            // Passes this manager, so the connection manager can drop the handlers that were
            // registered for it.
            CConnectionManager.Instance.RemoveAllHandlers(this);
        }
        else
        {
            CDralaviaDebug.LogError("CConnectionManager must be removed after CMailManager can be removed!");
        }

        m_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        // Polls only when the countdown has run out; otherwise it subtracts
        // CUtils.DeltaTimeUnaffected each update.
        if (m_fMailRecheckInterval <= 0)
        {
            int requests = 0;
            // With 5 pending ids and the default cap of 3, three requests go out and the other two
            // wait for a later poll.
            foreach (string MailId in m_IncompleteMails)
            {
                if (requests >= m_MaxMailRequestsPerUpdate)
                    break;

                NetCmdMailText nc = new NetCmdMailText();
                nc.m_mailId = MailId;
                // Counted before the send, so a failed send still uses up one of the slots for
                // this poll.
                requests++;

                if (CConnectionManager.Instance.SendRawNetCmd(nc) == true)
                {
                    CDralaviaDebug.Log("Trying to receive body for mail: " + MailId);
                }
                else
                {
                    CDralaviaDebug.Log("Cannot try to receive body for mail: " + MailId + " right now");
                }
            }



            // Reset to 10 seconds whether or not any requests went out.
            m_fMailRecheckInterval = 10;
        }
        else
        {
            m_fMailRecheckInterval -= CUtils.DeltaTimeUnaffected;
        }
    }


    public void OnMailInfo(MinoMex.Server.NetCmdMailInfo _Msg)
    {
        CDralaviaDebug.Log(_Msg.ToString(), CDralaviaLogType.Server);
        // Only headers with status 0 are stored; any other status is logged and ignored.
        if (_Msg.m_status == 0)
        {
            CMail mail = new CMail();
            mail.FromNetCmd(_Msg);
            m_InBox.Add(mail);
            m_IncompleteMails.Add(mail.MailId);

            CDralaviaDebug.Log("Adding Mail: " + _Msg.m_mailId + " to list of incomplete mails", CDralaviaLogType.Server);
        }
    }


    public void OnMailText(MinoMex.Server.NetCmdMailTextReply _Msg)
    {
        CDralaviaDebug.Log(_Msg.ToString(), CDralaviaLogType.Server);
        // Replies for ids that are not in the inbox are ignored.
        CMail mail = m_InBox.Get(_Msg.m_mailId);
        if (mail != null)
        {
            CDralaviaDebug.Log("Removing Mail: " + _Msg.m_mailId + " from list of incomplete mails", CDralaviaLogType.Server);
            mail.FromNetCmdMailBody(_Msg.m_body);

            // Removed even for an empty body, where the mail was deleted on the server, so polling
            // stops for it.
            m_IncompleteMails.Remove(mail.MailId);

            NetCmdMailStatus netCmd = new NetCmdMailStatus();
            netCmd.m_mailId = mail.MailId;
            // Status 1 is sent after the body has been applied.
            netCmd.m_status = 1;
            CConnectionManager.Instance.SendRawNetCmd(netCmd);
        }
    }

    /// <summary>
    /// Returns true only when the connection is up and SendRawNetCmd accepts the command; otherwise
    /// the mail is queued in OutBox.
    /// </summary>
    public bool SendMail(CMail _Mail)
    {
        bool sent = false;

        // try to send mail via network
        if (CConnectionManager.Instance.IsConnected())
        {
            NetCmdMailSend nc = new NetCmdMailSend();
            nc.m_receiverId = new int[1];
            nc.m_receiverId[0] = _Mail.Receiver;
            // The sender id goes into the timeout-reply field of the command.
            nc.m_timeoutReply = _Mail.SenderId;
            // 60 * 60 * 24 * 365 = 31,536,000 seconds.
            nc.m_timeout = 60 * 60 * 24 * 365; // timeout when the mail will be deleted on server if undelivered (365 days)
            nc.m_header = _Mail.GetNetCmdMailHeader();
            nc.m_body = _Mail.GetNetCmdMailBody();
            sent = CConnectionManager.Instance.SendRawNetCmd(nc);
        }

        if (sent)
        {
            CDralaviaDebug.Log("Sending Mail to: " + _Mail.Receiver + " successful. Adding to SendBox", CDralaviaLogType.Server);
            m_SendBox.Add(_Mail);
        }
        else
        {
            CDralaviaDebug.Log("Sending Mail to: " + _Mail.Receiver + " NOT successful. Adding to m_OutBox for later sending", CDralaviaLogType.Server);
            m_OutBox.Add(_Mail);
        }

        return sent;
    }

    /// <summary>
    /// Writes the inbox, the sent box and the outbox in that order; DeSerialize must read them in
    /// the same order.
    /// </summary>
    public void Serialize(MemoryStream _ms)
    {
        m_InBox.Serialize(_ms);
        m_SendBox.Serialize(_ms);
        m_OutBox.Serialize(_ms);
    }

    public void DeSerialize(MemoryStream _ms)
    {
        m_InBox.DeSerialize(_ms);
        m_SendBox.DeSerialize(_ms);
        m_OutBox.DeSerialize(_ms);

        // after load make a list of incompleted mails,
        // those are atomatical downloaded after arriveal
        m_IncompleteMails.Clear();
        // Rebuilt from each mail's Complete flag, so bodies missing at save time are requested
        // again by the next polls.
        foreach (var pair in m_InBox.Mails)
        {
            if (pair.Value.Complete == false)
            {
                m_IncompleteMails.Add(pair.Key);
            }
        }
    }

    #region Static Acess Functions
    public static CMailManager Instance
    {
        get { return m_Instance; }
    }

    public CMailOutBox OutBox
    {
        get { return m_OutBox; }
    }

    public CMailOutBox SendBox
    {
        get { return m_SendBox; }
    }

    public CMailStorage InBox
    {
        get { return m_InBox; }
    }

    /// <summary>
    /// Returns the live set; changes made through it directly affect which ids are polled.
    /// </summary>
    public HashSet<string> IncompleteMails
    {
        get { return m_IncompleteMails; }
    }

    public int MaxMailRequestsPerUpdate
    {
        get { return m_MaxMailRequestsPerUpdate; }
        set { m_MaxMailRequestsPerUpdate = value; }
    }    
    #endregion

}
