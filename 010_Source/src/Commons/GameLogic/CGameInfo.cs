/*
 * Holds a game's id, name, options, current and maximum user counts, and stage, copied from a
 * NetCmdGameInfo either by the constructor or by FromGameInfo. The properties are plain get/set
 * wrappers over private fields. FromGameInfo always overwrites the id, counts and stage. It keeps
 * the previous name and options when the incoming ones are null or empty.
 */
using MinoMex.Server;

public class CGameInfo
{
    private int m_Id;

    private string m_Name;

    private string m_Options;

    private byte m_UsersNum;

    private byte m_UsersMax;

    private byte m_Stage;

    /// <summary>
    /// Leaves every field at its default, so Name and Options are null until they are set.
    /// </summary>
    public CGameInfo()
    {
    }

    public CGameInfo(NetCmdGameInfo aGameInfo)
    {
        FromGameInfo(aGameInfo);
    }

    public int Id
    {
        get
        {
            return m_Id;
        }
        set
        {
            m_Id = value;
        }
    }

    public string Name
    {
        get
        {
            return m_Name;
        }
        set
        {
            m_Name = value;
        }
    }

    public string Options
    {
        get
        {
            return m_Options;
        }
        set
        {
            m_Options = value;
        }
    }

    public byte UsersNum
    {
        get
        {
            return m_UsersNum;
        }
        set
        {
            m_UsersNum = value;
        }
    }

    public byte UsersMax
    {
        get
        {
            return m_UsersMax;
        }
        set
        {
            m_UsersMax = value;
        }
    }

    public byte Stage
    {
        get
        {
            return m_Stage;
        }
        set
        {
            m_Stage = value;
        }
    }

    public void FromGameInfo(NetCmdGameInfo aGameInfo)
    {
        Id = aGameInfo.m_gameId;
        // An empty or null m_gamename keeps the current Name; on a new object that current value
        // is null.
        if (aGameInfo.m_gamename != null && aGameInfo.m_gamename.Length > 0)
        {
            Name = aGameInfo.m_gamename;
        }
        if (aGameInfo.m_options != null && aGameInfo.m_options.Length > 0)
        {
            Options = aGameInfo.m_options;
        }
        UsersNum = aGameInfo.m_numUsers;
        UsersMax = aGameInfo.m_maxUsers;
        Stage = aGameInfo.m_stage;
    }
}
