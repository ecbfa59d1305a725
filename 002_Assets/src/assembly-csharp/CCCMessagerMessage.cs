/*
 * Plain data holder for a messager message: its flags, topic and text.
 */
using UnityEngine;

public class CCCMessagerMessage
{
    public EMessagerMessageFlags m_eFlags;
    public string m_Topic;
    public string m_Message;
}
