// Stand-in for the game server's user database: one JSON file per user (<id>.json) in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public class CServerUsers
{
	private static JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	private string m_Folder;
	private Dictionary<int, CServerUser> m_Users = new Dictionary<int, CServerUser>();

	public CServerUsers(string _Folder)
	{
		m_Folder = _Folder;
		Directory.CreateDirectory(m_Folder);
		foreach (string file in Directory.GetFiles(m_Folder, "*.json"))
		{
			CServerUser user = JsonSerializer.Deserialize<CServerUser>(File.ReadAllText(file), s_Json);
			m_Users[user.m_Id] = user;
		}
	}

	public string Folder
	{
		get { return m_Folder; }
	}

	public IEnumerable<CServerUser> All
	{
		get { return m_Users.Values; }
	}

	public CServerUser Get(int _Id)
	{
		CServerUser user;
		m_Users.TryGetValue(_Id, out user);
		return user;
	}

	public CServerUser FindByLogin(string _Login)
	{
		return m_Users.Values.FirstOrDefault(u => u.m_Login == _Login);
	}

	public CServerUser Create(string _Login, string _Password)
	{
		CServerUser user = new CServerUser();
		user.m_Id = m_Users.Count == 0 ? 1 : m_Users.Keys.Max() + 1;
		user.m_Login = _Login;
		user.m_Password = _Password;
		m_Users[user.m_Id] = user;
		Save(user);
		return user;
	}

	public bool Save(CServerUser _User)
	{
		try
		{
			File.WriteAllText(Path.Combine(m_Folder, _User.m_Id + ".json"), JsonSerializer.Serialize(_User, s_Json));
			return true;
		}
		catch (IOException)
		{
			return false;
		}
	}
}
