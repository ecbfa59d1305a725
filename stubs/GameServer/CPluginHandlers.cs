// Stand-in for the game server's plugins: one handler per (plugin id, message type) that the client sends. Each reads the
// request's payload (CUtils layout: big-endian numbers, int-length UTF-8 strings, one-byte bools) and answers from the
// server's state. A new request is one more Add line and its handler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

public static class CPluginHandlers
{
	private const int GAME = 101;
	private const int BALANCING = (int)CConnectionPlugin.PluginIds.ExchangeShapeTeaser;
	private const int VCM = 103;
	private const int DYNAMIC = (int)CConnectionPlugin.PluginIds.DynamicData;

	private static Dictionary<int, Action<CServerConnection, Stream>> s_Handlers = new Dictionary<int, Action<CServerConnection, Stream>>();
	private static HashSet<int> s_Large = new HashSet<int>();

	static CPluginHandlers()
	{
		Add(GAME, -89, VersionCheck);
		Add(BALANCING, CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RQ_FileCheck, BalancingDataCheck);
		Add(GAME, -21, FirstLogin);
		Add(GAME, -108, GetUserInfo);
		Add(GAME, -33, GetLeaderboard);
		Add(DYNAMIC, CCCMessageTypes.C2CDynamicData_RQ_AddFortressConfiguration, AddFortressConfiguration);
		Add(DYNAMIC, -126, LatestFortressConfiguration);
		Add(GAME, -99, SetUserInfo);
		Add(GAME, -75, SyncChecksums);
		Add(GAME, -71, SyncLocal);
		Add(GAME, -73, SyncServer, true);
		Add(GAME, -41, PaymentInfo);
		Add(GAME, (int)EType.CCCQueryNewsRequest, QueryNews);
		Add(GAME, -2, AddKpiValue);
		Add(GAME, (int)EMessageType.CCC_CHECK_USERNAME_REQUEST, CheckUsername);
		Add(GAME, (int)EMessageType.CCC_CHANGE_LOGIN_CREDENTIALS_REQUEST, ChangeLoginCredentials);
		Add(GAME, (int)EType.CCCResetCompleteProgressRequest, ResetCompleteProgress);
		Add(GAME, -13, CouponGift);
		Add(GAME, -11, PurchaseValidationAndroid);
		Add(VCM, -120, VcmBalance);
		Add((int)CConnectionPlugin.PluginIds.DynamicData, CCCMessageTypes.C2CDynamicData_RQ_AddFight, AddFight);
		Add(GAME, (int)EMessageType.CCCompleteAttackReportReply, ConfirmAttackReports);
	}

	public static void Add(int _PluginId, int _Type, Action<CServerConnection, Stream> _Handler, bool _Large = false)
	{
		s_Handlers[Key(_PluginId, _Type)] = _Handler;
		if (_Large)
			s_Large.Add(Key(_PluginId, _Type));
	}

	public static Action<CServerConnection, Stream> Get(int _PluginId, int _Type)
	{
		Action<CServerConnection, Stream> handler;
		s_Handlers.TryGetValue(Key(_PluginId, _Type), out handler);
		return handler;
	}

	public static bool IsLarge(int _PluginId, int _Type)
	{
		return s_Large.Contains(Key(_PluginId, _Type));
	}

	private static int Key(int _PluginId, int _Type)
	{
		return (_PluginId << 8) | (byte)_Type;
	}

	// CCCPMVersionCheckRequest_V2 (major, minor, revision, platform) -> CCCPMVersionCheckReply_V2 (-88)
	private static void VersionCheck(CServerConnection _Connection, Stream _Request)
	{
		int[] server = CCCAppInfo.GetVersionNumbers();
		int compare = 0;
		for (int i = 0; i < 3; i++)
		{
			int client = CUtils.ReadFromStreamInt(_Request);
			if (compare == 0)
				compare = client.CompareTo(server[i]);
		}
		int platform = CUtils.ReadFromStreamInt(_Request);

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, compare >= 0);
		CUtils.WriteToStream(reply, !Enum.IsDefined(typeof(UserDevicePlatform), platform));
		CUtils.WriteToStream(reply, CGameServer.Now());
		CUtils.WriteToStream(reply, CGameServer.StartupTime);
		_Connection.SendPlugin(GAME, -88, reply);
	}

	// CCCBalancingDataCheckRequest (name, crc, length per file) -> CCCBalancingDataCheckReply (-50):
	// the server holds no newer balancing data than the client's, so each file is up to date
	private static void BalancingDataCheck(CServerConnection _Connection, Stream _Request)
	{
		int count = CUtils.ReadFromStreamInt(_Request);
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, count);
		for (int i = 0; i < count; i++)
		{
			CUtils.WriteToStream(reply, CUtils.ReadFromStreamString(_Request));
			CUtils.ReadFromStreamLong(_Request);
			CUtils.ReadFromStreamInt(_Request);
			CUtils.WriteToStream(reply, true);
		}
		_Connection.SendPlugin(BALANCING, CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RE_FileCheck, reply);
	}

	// CCCFirstLoginRequest_V2 (language) -> CCCFirstLoginReply_V2 (-20): a user without a name gets one now
	private static void FirstLogin(CServerConnection _Connection, Stream _Request)
	{
		CServerUser user = _Connection.m_User;
		user.m_Language = CUtils.ReadFromStreamString(_Request);
		bool registered = user.m_Name != null;

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, registered);
		if (!registered)
		{
			user.m_Name = "Player" + user.m_Id;
			CUtils.WriteToStream(reply, user.m_Name);
		}
		CUtils.WriteToStream(reply, false);
		CUtils.WriteToStream(reply, registered ? 0 : 1);
		CGameServer.Users.Save(user);
		_Connection.SendPlugin(GAME, -20, reply);
	}

	// CCCGetUserInfoRequest (request id, ids, extended) -> CCCGetUserInfoReply (-107); rank by honour among all users
	private static void GetUserInfo(CServerConnection _Connection, Stream _Request)
	{
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, CUtils.ReadFromStreamInt(_Request));
		int count = CUtils.ReadFromStreamInt(_Request);
		CUtils.WriteToStream(reply, count);
		for (int i = 0; i < count; i++)
		{
			CServerUser user = CGameServer.Users.Get(CUtils.ReadFromStreamInt(_Request));
			CUtils.WriteToStream(reply, user != null);
			if (user == null)
				continue;
			CUtils.WriteToStream(reply, user.m_Id);
			CUtils.WriteToStream(reply, user.m_Name);
			CUtils.WriteToStream(reply, user.m_Connection != null);
			CUtils.WriteToStream(reply, user.m_Level);
			CUtils.WriteToStream(reply, user.m_Xp);
			CUtils.WriteToStream(reply, user.m_Honour);
			CUtils.WriteToStream(reply, 1 + CGameServer.Users.All.Count(u => u.m_Honour > user.m_Honour));
			CUtils.WriteToStream(reply, user.m_LastLogin);
			CUtils.WriteToStream(reply, user.m_Achievements);
			CUtils.WriteToStream(reply, user.m_Campaign);
			CUtils.WriteToStream(reply, user.m_Stars);
			CUtils.WriteToStream(reply, user.m_NumSyncMatches);
			CUtils.WriteToStream(reply, user.m_NumSyncMatchesWon);
			CUtils.WriteToStream(reply, user.m_NumSyncMatchesLost);
			CUtils.WriteToStream(reply, user.m_VC);
			CUtils.WriteToStream(reply, user.m_RC);
		}
		CUtils.WriteToStream(reply, CUtils.ReadFromStreamBool(_Request));
		_Connection.SendPlugin(GAME, -107, reply);
	}

	// CCCGetLeaderboardRequest (mode, user id) -> CCCGetLeaderboardReply (-32): the named players by honour (weekly: honour won
	// this week), ranked in that order (equal honour: the older account first); the top 100 and the asking player. Searching
	// opponents: the other players whose fortress the server holds, nearest to the asking player's honour first
	private static void GetLeaderboard(CServerConnection _Connection, Stream _Request)
	{
		CCCGetLeaderboardRequest.Mode mode = (CCCGetLeaderboardRequest.Mode)CUtils.ReadFromStreamInt(_Request);
		int userId = CUtils.ReadFromStreamInt(_Request);
		bool weekly = mode == CCCGetLeaderboardRequest.Mode.Weekly;
		int week = Week();
		Func<CServerUser, int> honour = u => !weekly ? u.m_Honour : u.m_Week == week ? u.m_WeekHonour : 0;
		List<CServerUser> users = CGameServer.Users.All.Where(u => u.m_Name != null).OrderByDescending(honour).ThenBy(u => u.m_Id).ToList();
		List<CServerUser> shown = users.Where((u, i) => i < 100 || u.m_Id == userId).ToList();
		if (mode == CCCGetLeaderboardRequest.Mode.SearchOpponents)
			shown = users.Where(u => u.m_Id != userId && u.m_Fortresses.Count > 0)
				.OrderBy(u => Math.Abs(u.m_Honour - _Connection.m_User.m_Honour)).Take(100).ToList();

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, (int)mode);
		CUtils.WriteToStream(reply, userId);
		CUtils.WriteToStream(reply, weekly ? ((week + 1) * 7 - 3) * 86400000.0 : CGameServer.Now() + 60000);
		CUtils.WriteToStream(reply, shown.Count);
		foreach (CServerUser user in shown)
		{
			CUtils.WriteToStream(reply, user.m_Id);
			CUtils.WriteToStream(reply, 1 + users.IndexOf(user));
			CUtils.WriteToStream(reply, user.m_Level);
			CUtils.WriteToStream(reply, user.m_Name);
			CUtils.WriteToStream(reply, user.m_Connection != null);
			CUtils.WriteToStream(reply, honour(user));
		}
		_Connection.SendPlugin(GAME, -32, reply);
	}

	// weeks since 1970, Monday to Sunday
	private static int Week()
	{
		return (int)((CGameServer.Now() / 86400000.0 + 3) / 7);
	}

	// CCCAddFortressConfigurationRequest -> CCCAddFortressConfiguration (-123: request id, fortress id): kept as the player's
	// configuration for its slot
	private static void AddFortressConfiguration(CServerConnection _Connection, Stream _Request)
	{
		int requestId = CUtils.ReadFromStreamInt(_Request);
		CServerFortress fortress = new CServerFortress();
		fortress.m_Time = CUtils.ReadFromStreamDouble(_Request);
		fortress.m_Slot = CUtils.ReadFromStreamInt(_Request);
		fortress.m_Name = CUtils.ReadFromStreamString(_Request);
		fortress.m_Components = new byte[CUtils.ReadFromStreamInt(_Request)];
		_Request.ReadExactly(fortress.m_Components);
		fortress.m_TotalAp = CUtils.ReadFromStreamInt(_Request);
		fortress.m_TotalHp = CUtils.ReadFromStreamInt(_Request);
		fortress.m_VanityItems = new int[CUtils.ReadFromStreamInt(_Request)];
		for (int i = 0; i < fortress.m_VanityItems.Length; i++)
			fortress.m_VanityItems[i] = CUtils.ReadFromStreamInt(_Request);
		fortress.m_Id = 1 + CGameServer.Users.All.SelectMany(u => u.m_Fortresses).Select(f => f.m_Id).DefaultIfEmpty().Max();
		_Connection.m_User.m_Fortresses.RemoveAll(f => f.m_Slot == fortress.m_Slot);
		_Connection.m_User.m_Fortresses.Add(fortress);
		CGameServer.Users.Save(_Connection.m_User);

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, requestId);
		CUtils.WriteToStream(reply, fortress.m_Id);
		_Connection.SendPlugin(DYNAMIC, CCCMessageTypes.C2CDynamicData_RE_AddFortressConfiguration, reply);
	}

	// CCCLatestFortressConfigurationRequest (request id, player id, slot) -> CCCLatestFortressConfiguration (-125): the last
	// configuration that player sent for the slot (failure 1 when there is none)
	private static void LatestFortressConfiguration(CServerConnection _Connection, Stream _Request)
	{
		int requestId = CUtils.ReadFromStreamInt(_Request);
		CServerUser user = CGameServer.Users.Get(CUtils.ReadFromStreamInt(_Request));
		int slot = CUtils.ReadFromStreamInt(_Request);
		CServerFortress fortress = user == null ? null : user.m_Fortresses.LastOrDefault(f => f.m_Slot == slot);

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, requestId);
		CUtils.WriteToStream(reply, (byte)(fortress == null ? 1 : 0));
		if (fortress != null)
		{
			CUtils.WriteToStream(reply, fortress.m_Id);
			CUtils.WriteToStream(reply, fortress.m_Time);
			CUtils.WriteToStream(reply, user.m_Id);
			CUtils.WriteToStream(reply, fortress.m_Slot);
			CUtils.WriteToStream(reply, fortress.m_Name);
			CUtils.WriteToStream(reply, fortress.m_Components.Length);
			CUtils.WriteToStream(reply, fortress.m_Components, 0, fortress.m_Components.Length);
			CUtils.WriteToStream(reply, fortress.m_TotalAp);
			CUtils.WriteToStream(reply, fortress.m_TotalHp);
			CUtils.WriteToStream(reply, 0f);
			CUtils.WriteToStream(reply, fortress.m_VanityItems.Length);
			foreach (int item in fortress.m_VanityItems)
				CUtils.WriteToStream(reply, item);
		}
		_Connection.SendPlugin(DYNAMIC, -125, reply);
	}

	// CCCSetUserInfoRequest_V2 -> CCCSetUserInfoReply_V2 (-98): the info is kept; the server holds no manual currency grants (id -1)
	private static void SetUserInfo(CServerConnection _Connection, Stream _Request)
	{
		CServerUser user = _Connection.m_User;
		user.m_Name = CUtils.ReadFromStreamString(_Request);
		user.m_Level = CUtils.ReadFromStreamInt(_Request);
		user.m_Xp = CUtils.ReadFromStreamInt(_Request);
		CUtils.ReadFromStreamBool(_Request);
		user.m_Stars = CUtils.ReadFromStreamInt(_Request);
		user.m_Campaign = CUtils.ReadFromStreamInt(_Request);
		user.m_Achievements = CUtils.ReadFromStreamInt(_Request);
		user.m_VC = CUtils.ReadFromStreamInt(_Request);
		user.m_RC = CUtils.ReadFromStreamInt(_Request);
		user.m_Language = CUtils.ReadFromStreamString(_Request);
		CGameServer.Users.Save(user);

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, 0);
		CUtils.WriteToStream(reply, 0);
		CUtils.WriteToStream(reply, -1);
		CUtils.WriteToStream(reply, false);
		_Connection.SendPlugin(GAME, -98, reply);
	}

	// CCCPMSyncChecksumRequest_V4 (request id, player id) -> CCCPMSyncChecksumReply_V4 (-74): id, version, checksum, length per block
	private static void SyncChecksums(CServerConnection _Connection, Stream _Request)
	{
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, CUtils.ReadFromStreamInt(_Request));
		CServerUser user = CGameServer.Users.Get(CUtils.ReadFromStreamInt(_Request));
		Dictionary<int, CServerBlock> blocks = user != null ? user.m_Blocks : new Dictionary<int, CServerBlock>();
		CUtils.WriteToStream(reply, blocks.Count);
		foreach (KeyValuePair<int, CServerBlock> pair in blocks)
		{
			CUtils.WriteToStream(reply, pair.Key);
			CUtils.WriteToStream(reply, pair.Value.m_Version);
			CUtils.WriteToStream(reply, pair.Value.m_Checksum);
			CUtils.WriteToStream(reply, pair.Value.m_RawLength);
		}
		_Connection.SendPlugin(GAME, -74, reply);
	}

	// CCCPMSyncLocalRequest_V4 (request id, id/checksum/length per client block) -> CCCPMSyncLocalReply_V4 (-70, large):
	// the blocks whose checksum or length differ from the client's or that the client lacks
	private static void SyncLocal(CServerConnection _Connection, Stream _Request)
	{
		int requestId = CUtils.ReadFromStreamInt(_Request);
		Dictionary<int, int[]> client = new Dictionary<int, int[]>();
		int count = CUtils.ReadFromStreamInt(_Request);
		for (int i = 0; i < count; i++)
		{
			int blockId = CUtils.ReadFromStreamInt(_Request);
			client[blockId] = new int[] { CUtils.ReadFromStreamInt(_Request), CUtils.ReadFromStreamInt(_Request) };
		}
		int[] known;
		List<KeyValuePair<int, CServerBlock>> blocks = _Connection.m_User.m_Blocks.Where(p => !client.TryGetValue(p.Key, out known)
			|| known[0] != p.Value.m_Checksum || known[1] != p.Value.m_RawLength).ToList();

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, requestId);
		CUtils.WriteToStream(reply, blocks.Count);
		foreach (KeyValuePair<int, CServerBlock> pair in blocks)
		{
			CUtils.WriteToStream(reply, pair.Key);
			CUtils.WriteToStream(reply, pair.Value.m_Version);
			CUtils.WriteToStream(reply, pair.Value.m_Checksum);
			CUtils.WriteToStream(reply, pair.Value.m_Compression);
			CUtils.WriteToStream(reply, pair.Value.m_RawLength);
			CUtils.WriteToStream(reply, pair.Value.m_Data.Length);
			CUtils.WriteToStream(reply, pair.Value.m_Data, 0, pair.Value.m_Data.Length);
		}
		_Connection.SendLargePlugin(GAME, -70, reply);
	}

	// CCCPMSyncServerRequest_V4 (large: request id, player id, date, blocks) -> CCCPMSyncServerReply_V4 (-72: success, written):
	// the blocks are kept exactly as sent, for the logged-in player only
	private static void SyncServer(CServerConnection _Connection, Stream _Request)
	{
		CServerUser user = _Connection.m_User;
		int requestId = CUtils.ReadFromStreamInt(_Request);
		bool own = CUtils.ReadFromStreamInt(_Request) == user.m_Id;
		CUtils.ReadFromStreamDouble(_Request);
		int count = CUtils.ReadFromStreamInt(_Request);
		for (int i = 0; i < count; i++)
		{
			int blockId = CUtils.ReadFromStreamInt(_Request);
			CServerBlock block = new CServerBlock();
			block.m_Version = CUtils.ReadFromStreamInt(_Request);
			block.m_Checksum = CUtils.ReadFromStreamInt(_Request);
			block.m_Compression = CUtils.ReadFromStreamByte(_Request);
			block.m_RawLength = CUtils.ReadFromStreamInt(_Request);
			block.m_Data = new byte[CUtils.ReadFromStreamInt(_Request)];
			_Request.ReadExactly(block.m_Data);
			if (own)
				user.m_Blocks[blockId] = block;
		}

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, requestId);
		CUtils.WriteToStream(reply, own);
		CUtils.WriteToStream(reply, own && CGameServer.Users.Save(user));
		_Connection.SendPlugin(GAME, -72, reply);
	}

	// CCCPaymentInfoRequest (request id, currency, platform) -> CCCPaymentInfoReply (-40): an offer per active package of
	// payment_packages.xml (its store product id is the package's name_gameobject); an event per line of sales.txt beside
	// the server: "event-id name first-day last-day hours offer-id package-id diamonds price product-id"
	private static void PaymentInfo(CServerConnection _Connection, Stream _Request)
	{
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, CUtils.ReadFromStreamInt(_Request));
		string currency = CUtils.ReadFromStreamString(_Request);
		CUtils.WriteToStream(reply, currency);
		CUtils.WriteToStream(reply, CUtils.ReadFromStreamString(_Request));

		XmlPaymentPackageManager packages = new XmlPaymentPackageManager();
		packages.XmlFile = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Xml", "payment_packages.xml");
		List<CCCEditablePaymentPackage> active = packages.GetAll().Where(p => p.Status == PaymentStatus.Active).ToList();
		CUtils.WriteToStream(reply, active.Count);
		foreach (CCCEditablePaymentPackage package in active)
			Offer(package.Id, 0, package.PremiumCoins, package.CashValue, package.GameObjectName, currency).Serialize(reply);

		string file = Path.Combine(AppContext.BaseDirectory, "sales.txt");
		List<string[]> sales = (File.Exists(file) ? File.ReadAllLines(file) : new string[0]).Where(l => l.Trim().Length > 0
			&& !l.StartsWith("#")).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
		CUtils.WriteToStream(reply, sales.Count);
		foreach (string[] sale in sales)
		{
			CUtils.WriteToStream(reply, int.Parse(sale[0]));
			CUtils.WriteToStream(reply, sale[1]);
			CUtils.WriteToStream(reply, (Day(sale[2]) - DateTime.UnixEpoch).TotalMilliseconds);
			CUtils.WriteToStream(reply, (Day(sale[3]).AddDays(1) - DateTime.UnixEpoch).TotalMilliseconds);
			CUtils.WriteToStream(reply, double.Parse(sale[4], CultureInfo.InvariantCulture) * 3600);
			CUtils.WriteToStream(reply, false);
			CUtils.WriteToStream(reply, true);
			CUtils.WriteToStream(reply, 1);
			Offer(int.Parse(sale[5]), int.Parse(sale[6]), int.Parse(sale[7]), float.Parse(sale[8], CultureInfo.InvariantCulture), sale[9], currency).Serialize(reply);
			CUtils.WriteToStream(reply, 0);
		}
		_Connection.SendPlugin(GAME, -40, reply);
	}

	private static DateTime Day(string _Day)
	{
		return DateTime.Parse(_Day, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
	}

	private static CCCIxtaNoOffer Offer(int _Id, int _DefaultId, int _Diamonds, float _Price, string _ProductId, string _Currency)
	{
		return new CCCIxtaNoOffer { m_Id = _Id, m_DefaultId = _DefaultId, m_PremiumValue = _Diamonds, m_Price = _Price, m_ProductIdentifier = _ProductId, m_Currency = _Currency };
	}

	// CCCQueryNewsRequest (country code) -> CCCQueryNewsReply (-28): the address of the news page, empty while there are no news
	private static void QueryNews(CServerConnection _Connection, Stream _Request)
	{
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, CGameServer.News().Trim().Length > 0 ? CGameServer.NewsUrl : string.Empty);
		_Connection.SendPlugin(GAME, (int)EType.CCCQueryNewsReply, reply);
	}

	// CCCAddKpiValueRequest (uuid, json) -> CCCAddKpiValueReply (-1): the value is kept in kpi.txt, one line per value
	private static void AddKpiValue(CServerConnection _Connection, Stream _Request)
	{
		int uuid = CUtils.ReadFromStreamInt(_Request);
		string json = CUtils.ReadFromStreamString(_Request);
		File.AppendAllText(Path.Combine(CGameServer.Users.Folder, "kpi.txt"), _Connection.m_User.m_Id + "\t" + uuid + "\t" + json + "\n");

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, uuid);
		_Connection.SendPlugin(GAME, -1, reply);
	}

	// CCCCheckUsernameRequest (name) -> CCCCheckUsernameReply (-22): a name another player has is refused, a free one
	// becomes the user's
	private static void CheckUsername(CServerConnection _Connection, Stream _Request)
	{
		string name = CUtils.ReadFromStreamString(_Request);
		bool taken = CGameServer.Users.All.Any(u => u != _Connection.m_User
			&& string.Equals(u.m_Name, name, StringComparison.OrdinalIgnoreCase));
		if (!taken)
		{
			_Connection.m_User.m_Name = name;
			CGameServer.Users.Save(_Connection.m_User);
		}
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, (byte)(taken ? CCCCheckUsernameReply.ResultCode.ALREADY_USED : CCCCheckUsernameReply.ResultCode.OK));
		_Connection.SendPlugin(GAME, (int)EMessageType.CCC_CHECK_USERNAME_REPLY, reply);
	}

	// CCCChangeLoginCredentialsRequest (login, password) -> CCCChangeLoginCredentialsReply (-26): the user logs in with
	// them from now on, unless another user has that login
	private static void ChangeLoginCredentials(CServerConnection _Connection, Stream _Request)
	{
		string login = CUtils.ReadFromStreamString(_Request);
		string password = CUtils.ReadFromStreamString(_Request);
		CServerUser other = CGameServer.Users.FindByLogin(login);
		bool used = other != null && other != _Connection.m_User;
		if (!used)
		{
			_Connection.m_User.m_Login = login;
			_Connection.m_User.m_Password = password;
			CGameServer.Users.Save(_Connection.m_User);
		}
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, (byte)(used ? CCCChangeLoginCredentialsReply.ErrorCode.USERNAME_ALREADY_USED : CCCChangeLoginCredentialsReply.ErrorCode.OK));
		_Connection.SendPlugin(GAME, (int)EMessageType.CCC_CHANGE_LOGIN_CREDENTIALS_REPLY, reply);
	}

	// CCCResetCompleteProgressRequest -> CCCResetCompleteProgressReply (-24): the user keeps id, login and the coupons had,
	// the rest starts anew
	private static void ResetCompleteProgress(CServerConnection _Connection, Stream _Request)
	{
		CServerUser user = _Connection.m_User;
		CServerUser fresh = new CServerUser();
		string[] kept = { "m_Id", "m_Login", "m_Password", "m_Coupons", "m_Connection" };
		foreach (System.Reflection.FieldInfo field in typeof(CServerUser).GetFields())
			if (!kept.Contains(field.Name))
				field.SetValue(user, field.GetValue(fresh));
		CGameServer.Users.Save(user);
		_Connection.SendPlugin(GAME, (int)EType.CCCResetCompleteProgressReply, new MemoryStream());
	}

	// CCCPMCouponGiftRequest (code) -> CCCPMCouponGiftReply (-12: valid, gift): coupons.txt beside the server holds a code and
	// its gift per line ("CODE GIFT", the gift as the client reads it: CATEGORY_VALUE parts joined by ';'); each user gets a gift once
	private static void CouponGift(CServerConnection _Connection, Stream _Request)
	{
		string code = CUtils.ReadFromStreamString(_Request);
		string file = Path.Combine(AppContext.BaseDirectory, "coupons.txt");
		string[] coupon = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
			.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).FirstOrDefault(c => c.Length == 2 && c[0] == code);
		bool valid = coupon != null && !_Connection.m_User.m_Coupons.Contains(code);
		if (valid)
		{
			_Connection.m_User.m_Coupons.Add(code);
			CGameServer.Users.Save(_Connection.m_User);
		}
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, valid);
		CUtils.WriteToStream(reply, valid ? coupon[1] : string.Empty);
		_Connection.SendPlugin(GAME, -12, reply);
	}

	// CCCPMPurchaseValidationAndroidRequest (transaction, crc, json, signature, retry) -> CCCPMPurchaseValidationReply (-10):
	// there is no store to confirm a payment with, so no purchase is valid
	private static void PurchaseValidationAndroid(CServerConnection _Connection, Stream _Request)
	{
		string transaction = CUtils.ReadFromStreamString(_Request);
		int crc = CUtils.ReadFromStreamInt(_Request);
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, (int)PRGP3115.PurchaseValidationStatus.Canceled);
		CUtils.WriteToStream(reply, crc);
		CUtils.WriteToStream(reply, transaction);
		_Connection.SendPlugin(GAME, -10, reply);
	}

	// CCCBridafenVcmBalanceRequest -> CCCBridafenVcmBalanceReply (plugin 103, -119): the user's diamonds as last reported,
	// all of them free (no purchase is ever valid)
	private static void VcmBalance(CServerConnection _Connection, Stream _Request)
	{
		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, (byte)CCCBridafenVcmBalanceReply.Code.OK);
		CUtils.WriteToStream(reply, CGameServer.Now());
		CUtils.WriteToStream(reply, (long)_Connection.m_User.m_RC);
		CUtils.WriteToStream(reply, 0L);
		_Connection.SendPlugin(VCM, -119, reply);
	}

	// CCCAddFightRequest (request id, category, start, end, then 16 ints) -> CCCAddFightReply (-117, request id, new id):
	// the fight is kept in fights.txt, one line per fight; its id is its line number
	private static void AddFight(CServerConnection _Connection, Stream _Request)
	{
		int requestId = CUtils.ReadFromStreamInt(_Request);
		List<string> fields = new List<string> { CUtils.ReadFromStreamInt(_Request).ToString() };
		fields.Add(CUtils.ReadFromStreamDouble(_Request).ToString());
		fields.Add(CUtils.ReadFromStreamDouble(_Request).ToString());
		for (int i = 0; i < 16; i++)
			fields.Add(CUtils.ReadFromStreamInt(_Request).ToString());
		string file = Path.Combine(CGameServer.Users.Folder, "fights.txt");
		File.AppendAllText(file, string.Join("\t", fields) + "\n");
		// winner and loser (fields 3, 4) get the honour the fight gives them (fields 7, 8)
		for (int i = 0; i < 2; i++)
		{
			CServerUser user = CGameServer.Users.Get(int.Parse(fields[3 + i]));
			if (user == null || (i == 1 && fields[4] == fields[3]))
				continue;
			user.m_Honour += int.Parse(fields[7 + i]);
			user.m_WeekHonour = (user.m_Week == Week() ? user.m_WeekHonour : 0) + int.Parse(fields[7 + i]);
			user.m_Week = Week();
			CGameServer.Users.Save(user);
		}

		MemoryStream reply = new MemoryStream();
		CUtils.WriteToStream(reply, requestId);
		CUtils.WriteToStream(reply, File.ReadAllLines(file).Length);
		_Connection.SendPlugin((int)CConnectionPlugin.PluginIds.DynamicData, CCCMessageTypes.C2CDynamicData_RE_AddFight, reply);
		FightRecorded(_Connection.m_User, fields, File.ReadAllLines(file).Length);
	}

	// An attack on a player's saved fortress (PVE, sent by the attacker) is reported to the defender, at once when it is
	// online; a live match (PVP) counts for both players.
	private static void FightRecorded(CServerUser _Sender, List<string> _Fight, int _Id)
	{
		CServerUser winner = CGameServer.Users.Get(int.Parse(_Fight[3]));
		CServerUser loser = CGameServer.Users.Get(int.Parse(_Fight[4]));
		if (winner == null || loser == null || winner == loser)
			return;
		if (int.Parse(_Fight[0]) == (int)FightCategory.PVP)
		{
			winner.m_NumSyncMatches++;
			winner.m_NumSyncMatchesWon++;
			loser.m_NumSyncMatches++;
			loser.m_NumSyncMatchesLost++;
			CGameServer.Users.Save(loser);
			CGameServer.Users.Save(winner);
		}
		else if (int.Parse(_Fight[0]) == (int)FightCategory.PVE)
		{
			bool won = winner != _Sender;
			CServerUser defender = won ? winner : loser;
			CServerUser attacker = won ? loser : winner;
			CServerAttackReport report = new CServerAttackReport();
			report.m_AttackId = _Id;
			report.m_Time = double.Parse(_Fight[2]);
			report.m_EnemyId = attacker.m_Id;
			report.m_EnemyLevel = attacker.m_Level;
			report.m_EnemyName = attacker.m_Name ?? string.Empty;
			report.m_HonourDiff = int.Parse(_Fight[won ? 7 : 8]);
			report.m_WasWin = won;
			defender.m_AttackReports.Add(report);
			CGameServer.Users.Save(defender);
			SendAttackReports(defender);
		}
	}

	// CCCompleteAttackReport (-96): the player's honour, the wins and losses among its unconfirmed reports, the reports
	public static void SendAttackReports(CServerUser _User)
	{
		if (_User == null || _User.m_Connection == null || _User.m_AttackReports.Count == 0)
			return;
		MemoryStream message = new MemoryStream();
		CUtils.WriteToStream(message, _User.m_Honour);
		CUtils.WriteToStream(message, _User.m_AttackReports.Count(r => r.m_WasWin));
		CUtils.WriteToStream(message, _User.m_AttackReports.Count(r => !r.m_WasWin));
		CUtils.WriteToStream(message, _User.m_AttackReports.Count);
		foreach (CServerAttackReport report in _User.m_AttackReports)
		{
			CUtils.WriteToStream(message, report.m_AttackId);
			CUtils.WriteToStream(message, report.m_Time);
			CUtils.WriteToStream(message, report.m_EnemyId);
			CUtils.WriteToStream(message, report.m_EnemyLevel);
			CUtils.WriteToStream(message, report.m_HonourDiff);
			CUtils.WriteToStream(message, report.m_EnemyName);
			CUtils.WriteToStream(message, report.m_WasWin);
		}
		_User.m_Connection.SendPlugin(GAME, (int)EMessageType.CCCompleteAttackReport, message);
	}

	// CCCompleteAttackReportReply (the highest attack id the client took): those reports are not sent again
	private static void ConfirmAttackReports(CServerConnection _Connection, Stream _Request)
	{
		int attackId = CUtils.ReadFromStreamInt(_Request);
		_Connection.m_User.m_AttackReports.RemoveAll(r => r.m_AttackId <= attackId);
		CGameServer.Users.Save(_Connection.m_User);
	}
}
