/*
 * Keeps per-slot fortress configurations in CCCMemoryDB and converts trees of full components to
 * and from a flat list of int32 values. AddConfiguration serializes a tree and stores it unless it
 * matches the slot's latest entry. FromBytes rebuilds a tree, resolving player components by id.
 * Server requests share one request-id counter: the first request registers the plugin message
 * handler, each callback waits under its id, and the matching reply runs it once.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class CCCFortressConfigurationManager
{
    /// <summary>
    /// Receives 0 with the configuration on success; any other code comes with a null
    /// configuration.
    /// </summary>
    public delegate void LatestConfigurationDelegate(byte _FailureCode, CCCBaseFortressConfiguration _Config);

    private static CCCFortressConfigurationManager m_Instance = new CCCFortressConfigurationManager();
    /// <summary>
    /// Pending callbacks keyed by request id, here and in m_AddRequests; PluginMessageHandler
    /// removes each entry when its reply arrives.
    /// </summary>
    private Dictionary<int, LatestConfigurationDelegate> m_LatestRequests = new Dictionary<int, LatestConfigurationDelegate>();
    private Dictionary<int, Action<int>> m_AddRequests = new Dictionary<int, Action<int>>();
    /// <summary>
    /// Shared by both request kinds, so ids never repeat across the two dictionaries; the value 1
    /// also means the handler is not registered yet.
    /// </summary>
    private int m_NextRequestId = 1;

    public static CCCFortressConfigurationManager Instance
    {
        get { return m_Instance; }
    }

    // Tree format, as CCCInventoryManager reads it (little endian): static id, player component id,
    // then per attached child: anchor point id on this component, anchor point id on the child, the child's tree; 0, 0 ends.
    private void WriteComponent(BinaryWriter _writer, CCCFullComponent _component)
    {
        // Example: a root with Id 5 and player component 7, holding a child with Id 9 and no
        // player component via root anchor 2 and child anchor 1, gives 5, 7, 2, 1, 9, -1, 0, 0, 0,
        // 0: forty bytes.
        _writer.Write(_component.Id);
        // -1 is written for a component without player data; on reading, the lookup yields null
        // for it unless the supplied array holds a component with that id.
        _writer.Write(_component.PlayerComponent != null ? _component.PlayerComponent.Id : -1);
        foreach (CCCFullAnchorpoint ap in _component.Anchorpoints)
        {
            if (ap.AttachedComponent != null && ap.AttachedAnchorpoint != null)
            {
                // Anchor point ids must be non-zero, because ReadComponent takes a pair starting
                // with 0 as the end of the child list.
                _writer.Write(ap.Anchorpoint.Id);
                _writer.Write(ap.AttachedAnchorpoint.Id);
                WriteComponent(_writer, ap.AttachedComponent);
            }
        }
        _writer.Write(0);
        _writer.Write(0);
    }

    private CCCFullComponent ReadComponent(BinaryReader _reader, Func<int, CCCBasePlayerComponent> _FindPlayerComponent)
    {
        int staticId = _reader.ReadInt32();
        // The player component id is resolved at once through the caller's lookup; null leads to
        // CreateFullComponent's placeholder.
        CCCBasePlayerComponent playerComponent = _FindPlayerComponent(_reader.ReadInt32());
        CCCFullComponent component = CreateFullComponent(staticId, playerComponent);
        while (true)
        {
            int apId = _reader.ReadInt32();
            int childApId = _reader.ReadInt32();
            if (apId == 0)
            {
                return component;
            }
            // A pair with child anchor 0 is skipped without reading a child tree, so no child tree
            // may follow such a pair in the bytes.
            if (childApId == 0)
            {
                continue;
            }
            CCCFullAnchorpoint ap = component.Anchorpoints.Find(a => a.Anchorpoint.Id == apId);
            // The child's tree follows its pair directly, so it is read recursively before
            // linking. Its base anchor point is the one named by the pair's second value.
            CCCFullComponent child = ReadComponent(_reader, _FindPlayerComponent);
            child.BaseAnchorpoint = child.Anchorpoints.Find(a => a.Anchorpoint.Id == childApId);
            ap.AttachedComponent = child;
            ap.AttachedAnchorpoint = child.BaseAnchorpoint.Anchorpoint;
        }
    }

    public CCCFullComponent CreateFullComponent(int _StaticId, CCCBasePlayerComponent _PlayerComponent)
    {
        CCCEditableComponent editable = CCCEditableComponent.Manager.GetById(_StaticId);
        // Without player data, a placeholder is built with Id -1 and the static Hp; it is not
        // added to CCCMemoryDB.
        if (_PlayerComponent == null)
        {
            _PlayerComponent = new CCCBasePlayerComponent();
            _PlayerComponent.Id = -1;
            _PlayerComponent.StaticId = _StaticId;
            _PlayerComponent.CurrentHp = (int)editable.Base.Hp;
        }
        CCCFullComponent component = new CCCFullComponent(editable.Base, _PlayerComponent);
        foreach (CCCEditableAnchorpoint anchorpoint in editable.Anchorpoints)
        {
            component.Anchorpoints.Add(new CCCFullAnchorpoint(anchorpoint.Base, null, null));
        }
        return component;
    }

    private byte[] ToBytes(CCCFullComponent _configurationTree)
    {
        MemoryStream ms = new MemoryStream();
        WriteComponent(new BinaryWriter(ms), _configurationTree);
        return ms.ToArray();
    }

    public CCCFullComponent FromBytes(byte[] _components)
    {
        return FromBytes(_components, null);
    }

    public CCCFullComponent FromBytes(byte[] _components, CCCBasePlayerComponent[] _playerComponents)
    {
        // Null or empty input yields null instead of reading past the end.
        if (_components == null || _components.Length == 0)
        {
            return null;
        }
        // With no array, every lookup returns null and every node becomes a placeholder; null
        // entries in the array are skipped.
        return ReadComponent(new BinaryReader(new MemoryStream(_components)), id => _playerComponents == null ? null : Array.Find(_playerComponents, c => c != null && c.Id == id));
    }

    public CCCFullComponent FromBytesLocalPlayerComponents(byte[] _components)
    {
        return FromBytes(_components, CCCMemoryDB.PlayerComponents.ToArray());
    }

    public void GetAllComponents(CCCFullComponent _component, ref List<CCCFullComponent> _components, int _depth)
    {
        // Pre-order walk: each node is added before its subtree, children in anchor point order.
        _components.Add(_component);
        foreach (CCCFullAnchorpoint ap in _component.Anchorpoints)
        {
            if (ap.AttachedComponent != null)
            {
                GetAllComponents(ap.AttachedComponent, ref _components, _depth + 1);
            }
        }
    }

    public int GetTotalHp(CCCFullComponent _fortress)
    {
        List<CCCFullComponent> components = new List<CCCFullComponent>();
        GetAllComponents(_fortress, ref components, 0);
        int hp = 0;
        foreach (CCCFullComponent component in components)
        {
            // Each component's Hp is cast to int before adding, so any fraction is dropped per
            // component, not from the total.
            hp += (int)component.Hp;
        }
        return hp;
    }

    public int GetTotalAp(CCCFullComponent _fortress)
    {
        List<CCCFullComponent> components = new List<CCCFullComponent>();
        GetAllComponents(_fortress, ref components, 0);
        int ap = 0;
        foreach (CCCFullComponent component in components)
        {
            // Only weapons with a standard ammo id above 0 add damage, and none count while
            // CCCInventoryManager has no instance.
            if (component.Category == ComponentCategory.Weapon && component.StandardAmmoId > 0 && CCCInventoryManager.Instance != null)
            {
                ap += (int)CCCInventoryManager.Instance.GetAmmoDamage(component.Base);
            }
        }
        return ap;
    }

    public void AddConfiguration(int _slot, string _name, CCCFullComponent _configurationTree, CCCBasePlayerBuff[] _buffs, CCCBasePlayerComponent[] _vanityItems, bool _force, bool _syncWithServer = true)
    {
        byte[] components = ToBytes(_configurationTree);
        CCCBaseFortressConfiguration latest = LocalLatestConfiguration(_slot);
        // Base64 strings compare the byte arrays by content. Example: identical bytes, buffs
        // "4/12" on both sides and no vanity items on either, with _force false, store nothing and
        // set no dirty flag.
        if (!_force && latest != null && Convert.ToBase64String(latest.Components) == Convert.ToBase64String(components)
            && ItemIds(latest.Buffs) == ItemIds(_buffs) && ItemIds(latest.VanityItems) == ItemIds(_vanityItems))
        {
            return;
        }

        // All earlier entries for the slot are dropped, so right after the add the slot holds only
        // this configuration.
        CCCMemoryDB.FortressConfigurations.RemoveAll(c => c.Slot == _slot);

        CCCBaseFortressConfiguration configuration = new CCCBaseFortressConfiguration();
        // No server id is set here; Id stays -1, and LocalId comes from CCCMemoryDB.NextId.
        configuration.Id = -1;
        configuration.LocalId = CCCMemoryDB.NextId(CCCMemoryDB.FortressConfigurations.GetType());
        configuration.Time = DateTime.UtcNow;
        // Falls back to player id 0 when there is no game manager or no local player.
        configuration.PlayerId = CGameManager.Instance != null && CGameManager.Instance.LocalPlayer != null ? CGameManager.Instance.LocalPlayer.Id : 0;
        configuration.Slot = _slot;
        configuration.Name = _name;
        configuration.Components = components;
        configuration.Buffs = _buffs;
        configuration.VanityItems = _vanityItems;
        configuration.TotalAp = GetTotalAp(_configurationTree);
        configuration.TotalHp = GetTotalHp(_configurationTree);
        configuration.SyncWithServer = _syncWithServer;
        configuration.Valid = true;
        CCCMemoryDB.FortressConfigurations.Add(configuration);
        CCCMemoryDB.Dirty |= DirtyFlags.FORTRESS_CONFIGURATIONS;
    }

    private static string ItemIds(CCCBaseInventoryItem[] _items)
    {
        // Example: null and an empty array both give an empty string, and items {Id 4, StaticId
        // 12} and null give "4/12;-". Order matters, so the same items reordered compare as
        // different.
        return _items == null ? string.Empty : string.Join(";", Array.ConvertAll(_items, i => i == null ? "-" : i.Id + "/" + i.StaticId));
    }

    public CCCBaseFortressConfiguration LocalLatestConfiguration(int _slot)
    {
        return CCCMemoryDB.FortressConfigurations.FindLast(c => c.Slot == _slot);
    }

    public void LocalLatestConfiguration(int _slot, LatestConfigurationDelegate _callback)
    {
        CCCBaseFortressConfiguration configuration = LocalLatestConfiguration(_slot);
        // Runs the callback at once: code 0 with the entry, or code 1 with null when the slot has
        // none.
        _callback(configuration != null ? (byte)0 : (byte)1, configuration);
    }

    public Dictionary<int, CCCBaseFortressConfiguration> LocalLatestConfigurations()
    {
        Dictionary<int, CCCBaseFortressConfiguration> configurations = new Dictionary<int, CCCBaseFortressConfiguration>();
        foreach (CCCBaseFortressConfiguration configuration in CCCMemoryDB.FortressConfigurations)
        {
            // A later entry overwrites an earlier one for the same slot, so each slot maps to the
            // same entry FindLast returns.
            configurations[configuration.Slot] = configuration;
        }
        return configurations;
    }

    private int NextRequestId()
    {
        // The handler is registered only on the first request, while the counter still holds 1.
        if (m_NextRequestId == 1)
        {
            CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
        }
        return m_NextRequestId++;
    }

    public bool RemoteLatestConfiguration(int _playerId, int _slot, LatestConfigurationDelegate _callback)
    {
        // Returns false before taking an id or storing the callback when there is no connection.
        if (CConnectionManager.Instance == null || !CConnectionManager.Instance.IsConnected())
        {
            return false;
        }
        CCCLatestFortressConfigurationRequest request = new CCCLatestFortressConfigurationRequest();
        request.m_PlayerId = _playerId;
        request.m_Slot = _slot;
        request.m_RequestId = NextRequestId();
        // The callback is stored before sending so that the reply can find it.
        m_LatestRequests[request.m_RequestId] = _callback;
        return request.Send();
    }

    public void SendConfigurationToServer(CCCBaseFortressConfiguration _configuration, Action<int> _callback)
    {
        // The callback runs only when a CCCAddFortressConfiguration reply with this request id
        // arrives, and receives its m_FortressId.
        CCCAddFortressConfigurationRequest request = new CCCAddFortressConfigurationRequest();
        request.m_Time = _configuration.Time;
        request.m_Slot = _configuration.Slot;
        request.m_Name = _configuration.Name;
        request.m_ConfigLen = _configuration.Components.Length;
        request.m_Config = _configuration.Components;
        request.m_TotalAp = _configuration.TotalAp;
        request.m_TotalHp = _configuration.TotalHp;
        request.m_VanityItems = _configuration.VanityItems;
        request.m_RequestId = NextRequestId();
        m_AddRequests[request.m_RequestId] = _callback;
        request.Send();
    }

    private void PluginMessageHandler(CPluginMessage _Msg)
    {
        CCCLatestFortressConfiguration latest = _Msg as CCCLatestFortressConfiguration;
        LatestConfigurationDelegate latestCallback;
        // Both reply kinds are checked separately; a reply whose id is not pending is ignored.
        if (latest != null && m_LatestRequests.TryGetValue(latest.m_RequestId, out latestCallback))
        {
            // Removing before invoking runs each callback at most once, even if the callback
            // starts a new request.
            m_LatestRequests.Remove(latest.m_RequestId);
            CCCBaseFortressConfiguration configuration = null;
            // A non-zero failure code leaves the configuration null.
            if (latest.m_FailureCode == 0)
            {
                configuration = new CCCBaseFortressConfiguration();
                configuration.Id = latest.m_Id;
                configuration.Time = latest.m_Time;
                configuration.PlayerId = latest.m_PlayerId;
                configuration.Slot = latest.m_Slot;
                configuration.Name = latest.m_Name;
                configuration.Components = latest.m_Components;
                configuration.TotalAp = latest.m_TotalAp;
                configuration.TotalHp = latest.m_TotalHp;
                configuration.Rating = latest.m_Rating;
                configuration.VanityItems = latest.m_VanityItems;
                configuration.Buffs = new CCCBasePlayerBuff[0];
                configuration.SyncWithServer = false;
            }
            latestCallback(latest.m_FailureCode, configuration);
        }

        CCCAddFortressConfiguration added = _Msg as CCCAddFortressConfiguration;
        Action<int> addCallback;
        if (added != null && m_AddRequests.TryGetValue(added.m_RequestId, out addCallback))
        {
            m_AddRequests.Remove(added.m_RequestId);
            addCallback(added.m_FortressId);
        }
    }
}
