/*
 * Client-side record of one game listed by the server, filled from a NetCmdGameInfo;
 * GetJoinableGames compares its UsersNum with UsersMax.
 */
using System;
using MinoMex.Server;

public class CGameInfo
{
    private int m_Id;
    private String m_Name;
    private String m_Options;
    private Byte m_UsersNum;
    private Byte m_UsersMax;
    private Byte m_Stage;

    public CGameInfo()
    {

    }
    public CGameInfo(NetCmdGameInfo aGameInfo)
    {
        FromGameInfo(aGameInfo);
    }

    public void FromGameInfo(NetCmdGameInfo aGameInfo)
    {
        Id = aGameInfo.m_gameId;

        // Name and Options are overwritten only by non-empty strings, so an update carrying an
        // empty name keeps the earlier one. The id, counts and stage are always copied.
        if (aGameInfo.m_gamename != null && aGameInfo.m_gamename.Length > 0)
            Name = aGameInfo.m_gamename;

        if (aGameInfo.m_options != null && aGameInfo.m_options.Length > 0)
            Options = aGameInfo.m_options;

        UsersNum = aGameInfo.m_numUsers;
        UsersMax = aGameInfo.m_maxUsers;
        Stage = aGameInfo.m_stage;
    }

    public int Id { get { return m_Id; } set { m_Id = value; } }
    public String Name { get { return m_Name; } set { m_Name = value; } }
    public String Options { get { return m_Options; } set { m_Options = value; } }
    public Byte UsersNum { get { return m_UsersNum; } set { m_UsersNum = value; } }
    public Byte UsersMax { get { return m_UsersMax; } set { m_UsersMax = value; } }
    public Byte Stage { get { return m_Stage; } set { m_Stage = value; } }
}
