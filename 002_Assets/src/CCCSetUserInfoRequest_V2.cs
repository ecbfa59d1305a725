/*
 * Request message to the game plugin carrying the player's profile values. SerializeData writes
 * them in a fixed order that the receiver must read in the same order, and IsEqual lets a caller
 * compare two requests field by field.
 */
using System;

public class CCCSetUserInfoRequest_V2 : CPluginMessage
{
    public String   m_Name;
    public Int32    m_Level;
    public Int32    m_Xp;
    public Boolean  m_NameChanged;
    public Int32    m_Stars;
    public Int32    m_CampaignProgress;
    public Int32    m_Achievements;
    public Int32    m_VC;
    public Int32    m_RC;
    public String   m_Language;
    public Boolean  m_BaseTutorialDone;
    /// <summary>
    /// Int64.MinValue marks that there is no Facebook id, and in that case the id is left off the
    /// message entirely.
    /// </summary>
    public Int64    m_FacebookId = Int64.MinValue;

    public CCCSetUserInfoRequest_V2()
    {
        m_eTargetPlugin = ETargetPlugin.E_GAME;
        m_Type = (int)EMessageType.CCC_SET_USER_INFO_REQUEST_V2;
    }

    protected override void SerializeData()
    {
        Write(m_Name);
        Write(m_Level);
        Write(m_Xp);
        Write(m_NameChanged);
        Write(m_Stars);
        Write(m_CampaignProgress);
        Write(m_Achievements);
        Write(m_VC);
        Write(m_RC);
        Write(m_Language);
        Write(m_BaseTutorialDone);

        if(m_FacebookId != Int64.MinValue)
        {
            Write(m_FacebookId);
        }
    }

    /// <summary>
    /// The request is only sent, never read, so there is nothing to deserialize.
    /// </summary>
    protected override void DeSerializeData(){}

    public Boolean IsEqual(CCCSetUserInfoRequest_V2 _Other)
    {
        // Compares every field including the Facebook id; the string fields are compared by value.
        return m_Name == _Other.m_Name && 
               m_Level == _Other.m_Level && 
               m_Xp == _Other.m_Xp && 
               m_NameChanged == _Other.m_NameChanged && 
               m_Stars == _Other.m_Stars && 
               m_CampaignProgress == _Other.m_CampaignProgress && 
               m_Achievements == _Other.m_Achievements && 
               m_VC == _Other.m_VC && 
               m_RC == _Other.m_RC && 
               m_Language == _Other.m_Language && 
               m_BaseTutorialDone == _Other.m_BaseTutorialDone &&
               m_FacebookId == _Other.m_FacebookId;
    }
}
