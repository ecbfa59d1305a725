/*
 * Holds mail objects in two containers that can write themselves to a MemoryStream and rebuild
 * themselves from one. CMailOutBox keeps an ordered list and admits only mails whose MailId is
 * empty. CMailStorage keys its mails by MailId. Both use the same layout: an int count followed by
 * each mail's own serialized form. DeSerialize must therefore read a stream written by the
 * matching Serialize.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class CMailOutBox
{
    private List<CMail> m_Mails = new List<CMail>(4);
    //----------------------------------------------------------------------
    public CMailOutBox()
    {

    }

    public bool Add(CMail _Mail)
    {
        // A mail with a non-empty MailId is not stored, yet true is still returned, so the result
        // does not tell whether the mail was added.
        if(_Mail.MailId == string.Empty)
        {
            m_Mails.Add(_Mail);
        }
        
        return true;
    }

    public void Remove(CMail _Mail)
    {
        m_Mails.Remove(_Mail);
    }

    public List<CMail> Mails
    {
        get
        {
            return m_Mails;
        }
        set
        {
            m_Mails = value;
        }
    }

    public void Serialize(MemoryStream _ms)
    {
        CUtils.WriteToStream(_ms, m_Mails.Count);
        foreach (CMail mail in m_Mails)
        {
            mail.Serialize(_ms);
        }
    }

    public void DeSerialize(MemoryStream _ms)
    {
        // Clearing first means the list afterwards holds exactly the mails read from the stream,
        // in stream order.
        m_Mails.Clear();

        int iMailCount = CUtils.ReadFromStreamInt(_ms);
        for (int i = 0; i < iMailCount; ++i)
        {
            CMail cMail = new CMail();
            cMail.DeSerialize(_ms);
            m_Mails.Add(cMail);
        }
    }
    //----------------------------------------------------------------------
}

public class CMailStorage
{
    private Dictionary<string, CMail> m_Mails = new Dictionary<string,CMail>();

    //----------------------------------------------------------------------
    public CMailStorage()
    {

    }

    public bool Add(CMail _Mail)
    {
        // Indexer assignment replaces any mail already stored under the same MailId instead of
        // throwing.
        m_Mails[_Mail.MailId] = _Mail;

        return true;
    }

    public void Remove(CMail _Mail)
    {
        m_Mails.Remove(_Mail.MailId);
    }

    public CMail Get(string _MailId)
    {
        CMail result;
        // TryGetValue throws ArgumentNullException for a null id; an unknown id gives null.
        if(m_Mails.TryGetValue(_MailId, out result) == true)
        {
            return result; 
        }
        return null;
    }

    public void Serialize(MemoryStream _ms)
    {
        CUtils.WriteToStream(_ms, m_Mails.Values.Count);
        foreach (CMail mail in m_Mails.Values)
        {
            mail.Serialize(_ms);
        }
    }

    public void DeSerialize(MemoryStream _ms)
    {
        m_Mails.Clear();

        int iMailCount = CUtils.ReadFromStreamInt(_ms);
        for (int i = 0; i < iMailCount; ++i)
        {
            CMail cMail = new CMail();
            cMail.DeSerialize(_ms);
            // Dictionary.Add throws ArgumentException if the stream holds two mails with the same
            // MailId, and the mails read before it stay stored.
            m_Mails.Add(cMail.MailId, cMail);
        }
    }

    public Dictionary<string, CMail> Mails
    {
        get 
        {
            return m_Mails;
        }
    }

    //----------------------------------------------------------------------
}
