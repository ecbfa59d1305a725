/*
 * Models payment events, their offers and the filters attached to them, each of which writes and
 * reads itself field by field on a binary stream through CUtils. A singleton payment manager
 * requests this data from the server, merges the replies into caches keyed by id, and runs
 * callbacks queued per request. It also stores the time each event expires for this user and which
 * one-purchase events were bought, and saves both to local storage together with the current
 * purchase. CCCGameObject collects the tk2d sprites under an object so it can tint them, blink
 * them and mirror them. The remaining classes are plugin messages for leaderboards, user info,
 * online status and friend lookups, and each one fills only the direction it is used in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


/// <summary>
/// One timed sale event, holding its offers and filters, as received from the server and written to
/// streams.
/// </summary>
public class CCCIxtaNoEvent
{
  public int m_Id;
  public string m_Name;
  public DateTime m_StartTime;
  public DateTime m_EndTime;
  /// <summary>
  /// DeSerialize reads this value as whole seconds.
  /// </summary>
  public TimeSpan m_Duration;
  public bool m_OnePurchaseOffer;
  public bool m_Promote;
  public CCCIxtaNoOffer[] m_Offers;
  public CCCIxtaNoFilter[] m_Filters;

  public CCCIxtaNoEvent()
  {
  }

  /// <summary>
  /// Fields are written in a fixed order. A null offer or filter array is written as a count of 0,
  /// so reading it back gives an empty array rather than null.
  /// </summary>
  public void Serialize(System.IO.Stream _Stream)
  {
    CUtils.WriteToStream(_Stream, this.m_Id);
    CUtils.WriteToStream(_Stream, this.m_Name);
    CUtils.WriteToStream(_Stream, (double)this.m_StartTime.Ticks);
    CUtils.WriteToStream(_Stream, (double)this.m_EndTime.Ticks);
    CUtils.WriteToStream(_Stream, (double)this.m_Duration.Ticks);
    CUtils.WriteToStream(_Stream, this.m_OnePurchaseOffer);
    CUtils.WriteToStream(_Stream, this.m_Promote);
    if (this.m_Offers != null)
    {
      CUtils.WriteToStream(_Stream, this.m_Offers.Length);
      for (int index = 0; index < this.m_Offers.Length; ++index)
        this.m_Offers[index].Serialize(_Stream);
    }
    else
      CUtils.WriteToStream(_Stream, 0);
    if (this.m_Filters != null)
    {
      CUtils.WriteToStream(_Stream, this.m_Filters.Length);
      for (int index = 0; index < this.m_Filters.Length; ++index)
        this.m_Filters[index].Serialize(_Stream);
    }
    else
      CUtils.WriteToStream(_Stream, 0);
  }

  /// <summary>
  /// Fields are read in the same order Serialize writes them. Start and end arrive as milliseconds
  /// since the Unix epoch in UTC. A millisecond is 10000 ticks, so a value of 1000 lands one second
  /// after midnight on 1970-01-01. The duration arrives as whole seconds.
  /// </summary>
  public void DeSerialize(System.IO.Stream _Stream)
  {
    this.m_Id = CUtils.ReadFromStreamInt(_Stream);
    this.m_Name = CUtils.ReadFromStreamString(_Stream);
    long startMillis = (long) CUtils.ReadFromStreamDouble(_Stream);
    DateTime startEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    this.m_StartTime = new DateTime(startEpoch.Ticks + startMillis * 10000L, DateTimeKind.Utc);
    long endMillis = (long) CUtils.ReadFromStreamDouble(_Stream);
    DateTime endEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    this.m_EndTime = new DateTime(endEpoch.Ticks + endMillis * 10000L, DateTimeKind.Utc);
    this.m_Duration = TimeSpan.FromSeconds((double) (long) CUtils.ReadFromStreamDouble(_Stream));
    this.m_OnePurchaseOffer = CUtils.ReadFromStreamBool(_Stream);
    this.m_Promote = CUtils.ReadFromStreamBool(_Stream);
    // Offers are read before filters, so the two counted blocks have to stay in this order.
    int offerCount = CCCIxtaNoEvent.ReadCount(_Stream);
    this.m_Offers = new CCCIxtaNoOffer[offerCount];
    for (int index = 0; index < offerCount; ++index)
    {
      this.m_Offers[index] = new CCCIxtaNoOffer();
      this.m_Offers[index].DeSerialize(_Stream);
    }
    int filterCount = CCCIxtaNoEvent.ReadCount(_Stream);
    this.m_Filters = new CCCIxtaNoFilter[filterCount];
    for (int index = 0; index < filterCount; ++index)
    {
      this.m_Filters[index] = new CCCIxtaNoFilter();
      this.m_Filters[index].DeSerialize(_Stream);
    }
  }

  /// <summary>
  /// Each entry takes at least one byte, so on a seekable stream a count above the bytes still left
  /// cannot be valid. A count of 5 with 3 bytes remaining throws, as does any negative count.
  /// </summary>
  private static int ReadCount(System.IO.Stream _Stream)
  {
    int count = CUtils.ReadFromStreamInt(_Stream);
    if (count < 0 || (_Stream.CanSeek && count > _Stream.Length - _Stream.Position))
      throw new InvalidDataException("Invalid entry count: " + count);
    return count;
  }
}

/// <summary>
/// One filter condition on an event, made of four strings that are always written and read in the
/// same order.
/// </summary>
public class CCCIxtaNoFilter
{
  public string m_Connector;
  public string m_Attribute;
  public string m_Operator;
  public string m_Value;

  public CCCIxtaNoFilter()
  {
  }

  public void Serialize(System.IO.Stream _Stream)
  {
    CUtils.WriteToStream(_Stream, this.m_Connector);
    CUtils.WriteToStream(_Stream, this.m_Attribute);
    CUtils.WriteToStream(_Stream, this.m_Operator);
    CUtils.WriteToStream(_Stream, this.m_Value);
  }

  public void DeSerialize(System.IO.Stream _Stream)
  {
    this.m_Connector = CUtils.ReadFromStreamString(_Stream);
    this.m_Attribute = CUtils.ReadFromStreamString(_Stream);
    this.m_Operator = CUtils.ReadFromStreamString(_Stream);
    this.m_Value = CUtils.ReadFromStreamString(_Stream);
  }
}

/// <summary>
/// A purchasable offer. m_DefaultId refers to another offer in the manager's standalone offer
/// table.
/// </summary>
public class CCCIxtaNoOffer
{
  public int m_Id;
  public int m_DefaultId;
  public int m_PremiumValue;
  public float m_Price;
  public string m_Currency;
  public string m_ProductIdentifier;
  /// <summary>
  /// This is not serialized. The manager sets it from m_DefaultId each time it builds an offer
  /// list.
  /// </summary>
  public CCCIxtaNoOffer m_DefaultOffer;

  public CCCIxtaNoOffer()
  {
  }

  /// <summary>
  /// The product identifier comes before the currency here, and DeSerialize must use the same
  /// order.
  /// </summary>
  public void Serialize(System.IO.Stream _Stream)
  {
    CUtils.WriteToStream(_Stream, this.m_Id);
    CUtils.WriteToStream(_Stream, this.m_DefaultId);
    CUtils.WriteToStream(_Stream, this.m_PremiumValue);
    CUtils.WriteToStream(_Stream, this.m_Price);
    CUtils.WriteToStream(_Stream, this.m_ProductIdentifier);
    CUtils.WriteToStream(_Stream, this.m_Currency);
  }

  public void DeSerialize(System.IO.Stream _Stream)
  {
    this.m_Id = CUtils.ReadFromStreamInt(_Stream);
    this.m_DefaultId = CUtils.ReadFromStreamInt(_Stream);
    this.m_PremiumValue = CUtils.ReadFromStreamInt(_Stream);
    this.m_Price = CUtils.ReadFromStreamFloat(_Stream);
    this.m_ProductIdentifier = CUtils.ReadFromStreamString(_Stream);
    this.m_Currency = CUtils.ReadFromStreamString(_Stream);
  }
}

/// <summary>
/// A manager-lifecycle singleton. It caches server payment data and keeps per-user event state that
/// persists between sessions.
/// </summary>
internal class CCCIxtaNoPaymentManager : CDralaviaManagerBase
{
  private static CCCIxtaNoPaymentManager s_Instance;
  private CCCPurchase m_CurrentPurchase = new CCCPurchase();
  private Dictionary<int, CCCIxtaNoOffer> m_Offers = new Dictionary<int, CCCIxtaNoOffer>(16);
  private Dictionary<int, CCCIxtaNoEvent> m_Events = new Dictionary<int, CCCIxtaNoEvent>(16);
  /// <summary>
  /// Maps an event id to the UTC time at which that event ends for this user, fixed when the user
  /// first viewed it.
  /// </summary>
  private Dictionary<int, DateTime> m_Durations = new Dictionary<int, DateTime>(16);
  /// <summary>
  /// Ids of one-purchase events the user has already bought. These are persisted and checked by
  /// IsPurchasable.
  /// </summary>
  private List<int> m_PurchasedOneTimeEventIds = new List<int>(16);
  /// <summary>
  /// The minimum number of seconds of manager time between two unforced server requests.
  /// </summary>
  private float m_MinRequestDelay = 60f;
  /// <summary>
  /// Set when persisted state changes. OnUpdateManager then writes it out once through SaveState.
  /// </summary>
  private bool m_bDirty;
  private int m_RequestId;
  private float m_LastRequestTime;
  /// <summary>
  /// The sum of update deltas since OnAddManager. It is the clock used for request throttling.
  /// </summary>
  private float m_ManagerTime;
  private string m_Currency;
  private string m_Platform;
  /// <summary>
  /// Callbacks waiting for a reply, keyed by the request id they were sent with.
  /// </summary>
  private Dictionary<int, Action<CCCIxtaNoPaymentManager>> m_DataFreshActions;
  private List<string> m_ProductIds = new List<string>();
  /// <summary>
  /// True while a refresh callback runs. GetCurrentOffers checks it to warn when it is called
  /// outside one.
  /// </summary>
  private bool m_IsInCallback;

  public CCCIxtaNoPaymentManager()
  {
  }

  public static CCCIxtaNoPaymentManager Instance
  {
    get
    {
      return CCCIxtaNoPaymentManager.s_Instance;
    }
  }

  public CCCPurchase GetCurrentPurchase()
  {
    return this.m_CurrentPurchase;
  }

  /// <summary>
  /// Setting null clears the stored purchase. Save runs right away, so the change reaches storage
  /// without waiting for the dirty flag.
  /// </summary>
  public void SetCurrentPurchase(CCCPurchase _Purchase)
  {
    if (_Purchase != null)
      CDralaviaDebug.Log("XXX Set valid purchase");
    else
      CDralaviaDebug.Log("XXX reset valid purchase");
    this.m_CurrentPurchase = _Purchase;
    this.Save();
  }

  /// <summary>
  /// A new currency changes prices, so the refresh is forced past the request throttle.
  /// </summary>
  public void SetCurrency(string _currencyCode)
  {
    if (_currencyCode == null || _currencyCode == string.Empty)
    {
      CDralaviaDebug.Log("Currency code invalid!");
    }
    else
    {
      CDralaviaDebug.Log("Old Currency: " + this.m_Currency + ", new Currency: " + _currencyCode);
      this.m_Currency = _currencyCode;
      this.RefreshData(null, true);
    }
  }

  public void RefreshData(Action<CCCIxtaNoPaymentManager> _Action)
  {
    this.RefreshData(_Action, false);
  }

  /// <summary>
  /// A request goes out when it is forced, when the delay has passed, or while earlier callbacks
  /// are still pending. At startup m_LastRequestTime is -61, and -61 + 60 = -1 is below 0, so the
  /// first call sends. Otherwise the callback runs at once on the cached data.
  /// </summary>
  public void RefreshData(Action<CCCIxtaNoPaymentManager> _Action, bool _force)
  {
    if (_force || this.m_LastRequestTime + this.m_MinRequestDelay < this.m_ManagerTime || (this.m_DataFreshActions != null && this.m_DataFreshActions.Count > 0))
    {
      // Post-increment, so the first request is numbered 0 and every later one gets a new id to
      // match its reply against.
      int requestId = this.m_RequestId++;
      this.m_LastRequestTime = this.m_ManagerTime;
      this.SendRequest(requestId);
      if (_Action != null)
        this.m_DataFreshActions[requestId] = _Action;
    }
    else
    {
      if (_Action == null)
        return;
      this.m_IsInCallback = true;
      _Action(this);
      this.m_IsInCallback = false;
    }
  }

  /// <summary>
  /// Collects offers from events active at the current time, followed by standalone offers. With
  /// _MarkAsViewed, an event seen for the first time gets its personal end time fixed to now plus
  /// its duration. A standalone offer is left out when an event offer names it as its default. For
  /// example, an event offer whose default id is 7 hides standalone offer 7 and links it through
  /// m_DefaultOffer.
  /// </summary>
  public List<CCCIxtaNoOffer> GetCurrentOffers(bool _MarkAsViewed)
  {
    if (!this.m_IsInCallback)
      CDralaviaDebug.LogError("GetCurrentOffers must be done in RefreshData-Callback!!!");
    DateTime time = CTimeManager.GetTime();
    List<int> defaultOfferIds = new List<int>(16);
    List<CCCIxtaNoOffer> offers = new List<CCCIxtaNoOffer>(16);
    foreach (KeyValuePair<int, CCCIxtaNoEvent> eventEntry in this.m_Events)
    {
      // An event is kept only if the current time lies within its start and end and its duration
      // is positive.
      if (!(eventEntry.Value.m_StartTime > time) && !(eventEntry.Value.m_EndTime < time) && (!this.IsFiltered(eventEntry.Value) && eventEntry.Value.m_Duration.TotalSeconds > 0.0))
      {
        DateTime customEndTime;
        if (this.m_Durations.TryGetValue(eventEntry.Value.m_Id, out customEndTime))
        {
          // Once the user's personal window has passed, the event is skipped even when its global
          // end time has not.
          if (customEndTime < time)
            continue;
        }
        else if (_MarkAsViewed)
        {
          this.m_Durations[eventEntry.Value.m_Id] = time + eventEntry.Value.m_Duration;
          this.m_bDirty = true;
        }
        // A one-purchase event contributes offers only while its id is not in the purchased list.
        // Other events always contribute.
        if (eventEntry.Value.m_OnePurchaseOffer && this.IsPurchasable(eventEntry.Value.m_Id) || !eventEntry.Value.m_OnePurchaseOffer)
        {
          foreach (CCCIxtaNoOffer offer in eventEntry.Value.m_Offers)
          {
            offers.Add(offer);
            defaultOfferIds.Add(offer.m_DefaultId);
            offer.m_DefaultOffer = this.GetOfferById(offer.m_DefaultId);
          }
        }
      }
    }
    foreach (KeyValuePair<int, CCCIxtaNoOffer> offerEntry in this.m_Offers)
    {
      if (!defaultOfferIds.Contains(offerEntry.Key))
        offers.Add(offerEntry.Value);
    }
    return offers;
  }

  private CCCIxtaNoOffer GetOfferById(int _Id)
  {
    if (this.m_Offers.ContainsKey(_Id))
      return this.m_Offers[_Id];
    return null;
  }

  /// <summary>
  /// Records the purchase of an offer that belongs to a one-purchase event, so later offer lists
  /// leave that event out. It returns false in every case.
  /// </summary>
  public bool PurchaseOffer(CCCIxtaNoOffer _Offer)
  {
    if (_Offer != null)
    {
      CCCIxtaNoEvent eventForOffer = this.GetEventForOffer(_Offer);
      if (eventForOffer != null && eventForOffer.m_OnePurchaseOffer)
      {
        this.m_PurchasedOneTimeEventIds.Add(eventForOffer.m_Id);
        this.m_bDirty = true;
      }
    }
    return false;
  }

  /// <summary>
  /// Contains uses the offer's default equality, so the argument must be the same instance that is
  /// held in the cached event.
  /// </summary>
  public CCCIxtaNoEvent GetEventForOffer(CCCIxtaNoOffer _Offer)
  {
    foreach (KeyValuePair<int, CCCIxtaNoEvent> eventEntry in this.m_Events)
    {
      if (eventEntry.Value.m_Offers.Contains<CCCIxtaNoOffer>(_Offer))
        return eventEntry.Value;
    }
    return null;
  }

  /// <summary>
  /// If no end time is stored for the event, the current time is returned.
  /// </summary>
  public DateTime GetUserCustomEndTimeForEvent(CCCIxtaNoEvent _event)
  {
    if (this.m_Durations != null && this.m_Durations.Count > 0 && (_event != null && this.m_Durations.ContainsKey(_event.m_Id)))
      return this.m_Durations[_event.m_Id];
    return CTimeManager.GetTime();
  }

  private bool IsFiltered(CCCIxtaNoEvent _Event)
  {
    return _Event.m_Filters == null && _Event.m_Filters.Length == 0 && false;
  }

  private bool IsPurchasable(int _OfferId)
  {
    return !this.m_PurchasedOneTimeEventIds.Contains(_OfferId);
  }

  /// <summary>
  /// Registers the singleton and sets defaults. It then loads persisted state before the first
  /// refresh, so purchased events and end times are already known when the test callback reads
  /// offers.
  /// </summary>
  protected override void OnAddManager()
  {
    base.OnAddManager();
    CCCIxtaNoPaymentManager.s_Instance = this;
    this.m_DataFreshActions = new Dictionary<int, Action<CCCIxtaNoPaymentManager>>();
    this.m_Currency = "EUR";
    this.m_Platform = "android";
    this.m_LastRequestTime = -(this.m_MinRequestDelay + 1f);
    this.m_ManagerTime = 0.0f;
    this.Load();
    this.RefreshData(new Action<CCCIxtaNoPaymentManager>(this.TestAction));
  }

  private void TestAction(CCCIxtaNoPaymentManager _Manager)
  {
    List<CCCIxtaNoOffer> offers = _Manager.GetCurrentOffers(false);
    CDralaviaDebug.Log("NumOffers: " + offers.Count);
  }

  /// <summary>
  /// The reply handler is added before the request is sent, so the reply can reach
  /// PluginMessageHandler. The request id is sent with the request and comes back in the reply.
  /// </summary>
  private void SendRequest(int _RequestId)
  {
    CConnectionManager.Instance.AddPluginMessageHandler(new CNetObject.PluginMessageHandler(this.PluginMessageHandler));
    CCCPaymentInfoRequest request = new CCCPaymentInfoRequest();
    request.m_Identifier = _RequestId;
    request.m_Platform = this.m_Platform;
    request.m_Currency = this.m_Currency;
    request.Send();
    CDralaviaDebug.Log("CCCPaymentInfoRequest: Platform: " + this.m_Platform + " Currency " + this.m_Currency + " ReqId: " + _RequestId);
  }

  /// <summary>
  /// Ignores every message that does not match this target, plugin id and reply type.
  /// </summary>
  private void PluginMessageHandler(CPluginMessage _Msg)
  {
    if (_Msg.m_eTargetPlugin != ETargetPlugin.CC || _Msg.m_PluginId != 101 || _Msg.m_Type != -40)
      return;
    CCCPaymentInfoReply reply = (CCCPaymentInfoReply) _Msg;
    if (reply == null)
      return;
    int requestIdentifier = reply.m_RequestIdentifier;
    CDralaviaDebug.Log("CCCPaymentInfoReply: Platform: " + this.m_Platform + " Currency " + this.m_Currency + " ReqId: " + requestIdentifier);
    // Events and offers replace cached entries with the same id. Entries missing from the reply
    // stay cached. Product ids are gathered without duplicates.
    foreach (CCCIxtaNoEvent paymentEvent in reply.m_Events)
    {
      this.m_Events[paymentEvent.m_Id] = paymentEvent;
      if (paymentEvent.m_Offers != null)
      {
        foreach (CCCIxtaNoOffer offer in paymentEvent.m_Offers)
          this.AddProductId(offer.m_ProductIdentifier);
      }
    }
    foreach (CCCIxtaNoOffer offer in reply.m_Offers)
    {
      this.m_Offers[offer.m_Id] = offer;
      this.AddProductId(offer.m_ProductIdentifier);
    }
    if (this.m_DataFreshActions == null)
      return;
    Action<CCCIxtaNoPaymentManager> action = null;
    if (!this.m_DataFreshActions.TryGetValue(requestIdentifier, out action))
      return;
    // The callback runs with m_IsInCallback set and is then removed, so each request id fires at
    // most once.
    this.m_IsInCallback = true;
    if (action != null)
      action(this);
    this.m_DataFreshActions.Remove(requestIdentifier);
    this.m_IsInCallback = false;
  }

  /// <summary>
  /// Keeps the list free of duplicates. A repeated identifier is ignored.
  /// </summary>
  protected void AddProductId(string _id)
  {
    if (this.m_ProductIds == null || this.m_ProductIds.Contains(_id))
      return;
    this.m_ProductIds.Add(_id);
  }

  public string[] GetProductIds()
  {
    return this.m_ProductIds.ToArray();
  }

  /// <summary>
  /// Unlike GetCurrentOffers, this ignores time windows, filters and purchases. Standalone offers
  /// are added even when they are an event offer's default.
  /// </summary>
  public List<CCCIxtaNoOffer> GetAllOffers()
  {
    List<CCCIxtaNoOffer> offers = new List<CCCIxtaNoOffer>();
    foreach (KeyValuePair<int, CCCIxtaNoEvent> eventEntry in this.m_Events)
    {
      foreach (CCCIxtaNoOffer offer in eventEntry.Value.m_Offers)
      {
        offer.m_DefaultOffer = this.GetOfferById(offer.m_DefaultId);
        offers.Add(offer);
      }
    }
    foreach (KeyValuePair<int, CCCIxtaNoOffer> offerEntry in this.m_Offers)
      offers.Add(offerEntry.Value);
    return offers;
  }

  protected override void OnUpdateManager(float aTimeElapsed)
  {
    base.OnUpdateManager(aTimeElapsed);
    this.m_ManagerTime += aTimeElapsed;
    this.SaveState();
  }

  public void SaveState()
  {
    if (!this.m_bDirty)
      return;
    this.Save();
    this.m_bDirty = false;
  }

  protected override void OnRemoveManager()
  {
    CCCIxtaNoPaymentManager.s_Instance = null;
    base.OnRemoveManager();
  }

  /// <summary>
  /// Block 17 holds the purchased event ids and end times. Block 18 holds a flag, followed by the
  /// purchase only when the flag is true. An empty or missing block leaves the current values
  /// unchanged.
  /// </summary>
  public void Load()
  {
    byte[] stateBlock = CCCLocalDataStorage.Instance.GetDataBlock((byte) 17);
    if (stateBlock != null && stateBlock.Length > 0)
    {
      MemoryStream stateStream = new MemoryStream(stateBlock);
      this.DeSerialize(stateStream);
    }
    byte[] purchaseBlock = CCCLocalDataStorage.Instance.GetDataBlock((byte) 18);
    if (purchaseBlock == null || purchaseBlock.Length <= 0)
      return;
    MemoryStream purchaseStream = new MemoryStream(purchaseBlock);
    if (!CUtils.ReadFromStreamBool(purchaseStream))
      return;
    this.m_CurrentPurchase = new CCCPurchase();
    this.m_CurrentPurchase.DeSerialize(purchaseStream);
  }

  /// <summary>
  /// Writes both blocks, using a leading bool in block 18 to mark whether a purchase exists, then
  /// flushes the queued writes.
  /// </summary>
  public void Save()
  {
    MemoryStream stateStream = new MemoryStream();
    this.Serialize(stateStream);
    CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte) 17, stateStream.ToArray(), (int) stateStream.Length);
    MemoryStream purchaseStream = new MemoryStream();
    if (this.m_CurrentPurchase != null)
    {
      CUtils.WriteToStream(purchaseStream, true);
      this.m_CurrentPurchase.Serialize(purchaseStream);
    }
    else
      CUtils.WriteToStream(purchaseStream, false);
    CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte) 18, purchaseStream.ToArray(), (int) purchaseStream.Length);
    CCCLocalDataStorage.Instance.Flush();
  }

  /// <summary>
  /// Layout: a count, then the purchased event ids, then a count, then key and tick pairs for the
  /// end times. Ticks are written as a long.
  /// </summary>
  protected void Serialize(Stream _Stream)
  {
    if (this.m_PurchasedOneTimeEventIds != null)
    {
      CUtils.WriteToStream(_Stream, this.m_PurchasedOneTimeEventIds.Count);
      for (int index = 0; index < this.m_PurchasedOneTimeEventIds.Count; ++index)
        CUtils.WriteToStream(_Stream, this.m_PurchasedOneTimeEventIds[index]);
    }
    if (this.m_Durations == null)
      return;
    CUtils.WriteToStream(_Stream, this.m_Durations.Count);
    foreach (KeyValuePair<int, DateTime> durationEntry in this.m_Durations)
    {
      CUtils.WriteToStream(_Stream, durationEntry.Key);
      CUtils.WriteToStream(_Stream, durationEntry.Value.Ticks);
    }
  }

  /// <summary>
  /// Both collections are cleared before reading, so loaded data replaces what is in memory. End
  /// times come back as UTC.
  /// </summary>
  protected void DeSerialize(Stream _Stream)
  {
    this.m_PurchasedOneTimeEventIds.Clear();
    int purchasedCount = CUtils.ReadFromStreamInt(_Stream);
    for (int index = 0; index < purchasedCount; ++index)
      this.m_PurchasedOneTimeEventIds.Add(CUtils.ReadFromStreamInt(_Stream));
    this.m_Durations.Clear();
    int durationCount = CUtils.ReadFromStreamInt(_Stream);
    for (int index = 0; index < durationCount; ++index)
      this.m_Durations.Add(CUtils.ReadFromStreamInt(_Stream), new DateTime(CUtils.ReadFromStreamLong(_Stream), DateTimeKind.Utc));
  }
}

[System.Reflection.ObfuscationAttribute(Exclude=true)]
public class CCCGameObject : MonoBehaviour
{
  protected tk2dSprite[] m_Sprites;
  protected Color m_cVertexColorStandard = Color.white;
  protected Color m_cVertexColor;
  /// <summary>
  /// While true, the sprites show m_cVertexColorOverride, and SetVertexColor only stores the base
  /// color.
  /// </summary>
  protected bool m_bVertecColorOverride;
  protected Color m_cVertexColorOverride;
  protected bool m_bColorEffect;
  protected float m_fColorEffectTimer;
  /// <summary>
  /// The number of blink steps left. Odd values show the effect color and even values show the
  /// normal color.
  /// </summary>
  protected int m_uiColorEffectNum;
  protected Color m_cVertexColorEffect;
  private bool m_bStarted;
  /// <summary>
  /// Set in Awake when the object starts out with a negative x scale. The flip methods use it to
  /// tell a mirrored starting state from a flipped one.
  /// </summary>
  protected bool m_bNegativHorizontalScale;
  public bool m_bFlipped;

  public tk2dSprite[] Sprites
  {
    get
    {
      return this.m_Sprites;
    }
  }

  protected bool Started
  {
    get
    {
      return this.m_bStarted;
    }
    set
    {
      this.m_bStarted = value;
    }
  }

  public virtual bool Flipped
  {
    get
    {
      return this.m_bFlipped;
    }
    set
    {
      this.m_bFlipped = value;
    }
  }

  /// <summary>
  /// Runs Start only if the flag is not set yet. Start does not set the flag itself.
  /// </summary>
  public void ManualStart()
  {
    if (!this.m_bStarted)
      this.Start();
    this.m_bStarted = true;
  }

  /// <summary>
  /// All three colors start as the standard color, so a reset or a finished effect returns to it.
  /// </summary>
  protected virtual void Awake()
  {
    this.m_cVertexColor = this.m_cVertexColorStandard;
    this.m_cVertexColorOverride = this.m_cVertexColor;
    this.m_cVertexColorEffect = this.m_cVertexColor;
    if (this.transform.localScale.x >= 0.0f)
      return;
    this.m_bNegativHorizontalScale = true;
  }

  /// <summary>
  /// Builds the sprite cache that every color method uses. Color calls made before Start act on a
  /// null array.
  /// </summary>
  protected virtual void Start()
  {
    List<string> aIgnoreList = new List<string>();
    aIgnoreList.Add("ChildComponents");
    aIgnoreList.Add("EffectParent");
    aIgnoreList.Add("PiratesShip");
    List<tk2dSprite> sprites = CUnityUtils.GetScripts<tk2dSprite>(this.transform, aIgnoreList);
    this.m_Sprites = sprites.ToArray();
  }

  protected virtual void Update()
  {
    this.UpdateVertexEffect();
  }

  /// <summary>
  /// The color is always stored as the base color. It reaches the sprites only when no override is
  /// active, and is otherwise shown when the override is reset.
  /// </summary>
  public virtual void SetVertexColor(Color _color)
  {
    this.m_cVertexColor = _color;
    if (this.m_bVertecColorOverride)
      return;
    CUnityUtils.SetSpritesVertexColor(this.m_Sprites, _color);
  }

  public virtual void ResetVertexColor()
  {
    this.SetVertexColor(this.m_cVertexColorStandard);
  }

  public virtual void SetVertexColorOverride(Color _color)
  {
    this.m_bVertecColorOverride = true;
    this.m_cVertexColorOverride = _color;
    CUnityUtils.SetSpritesVertexColor(this.m_Sprites, _color);
  }

  public virtual void ResetVertexColorOverride()
  {
    this.m_bVertecColorOverride = false;
    this.m_cVertexColorOverride = this.m_cVertexColor;
    CUnityUtils.SetSpritesVertexColor(this.m_Sprites, this.m_cVertexColor);
  }

  /// <summary>
  /// Every 0.3 s the step count drops by one. Starting from 3, it goes 2 (normal color), 1 (effect
  /// color) and 0 (normal color, effect ends). With the start call showing the effect color, the
  /// result is two blinks over 0.9 s.
  /// </summary>
  public virtual void UpdateVertexEffect()
  {
    if (!this.m_bColorEffect)
      return;
    this.m_fColorEffectTimer -= Time.deltaTime;
    if (this.m_fColorEffectTimer > 0.0f)
      return;
    this.m_fColorEffectTimer = 0.3f;
    --this.m_uiColorEffectNum;
    if (this.m_uiColorEffectNum <= 0)
      this.m_bColorEffect = false;
    if (this.m_uiColorEffectNum % 2 == 0)
    {
      if (this.m_bVertecColorOverride)
        CUnityUtils.SetSpritesVertexColor(this.m_Sprites, this.m_cVertexColorOverride);
      else
        CUnityUtils.SetSpritesVertexColor(this.m_Sprites, this.m_cVertexColor);
    }
    else
      CUnityUtils.SetSpritesVertexColor(this.m_Sprites, this.m_cVertexColorEffect);
  }

  public virtual void StartVertexColorEffect(Color _effectColor)
  {
    this.m_cVertexColorEffect = _effectColor;
    CUnityUtils.SetSpritesVertexColor(this.m_Sprites, this.m_cVertexColorEffect);
    this.m_fColorEffectTimer = 0.3f;
    this.m_uiColorEffectNum = 3;
    this.m_bColorEffect = true;
  }

  /// <summary>
  /// Mirrors the object when its x scale is positive, or when it is negative and started out
  /// negative. An x scale of exactly 0 does nothing.
  /// </summary>
  public virtual void FlipHorizontal()
  {
    Vector3 localScale = this.transform.localScale;
    if (localScale.x <= 0.0f && (this.transform.localScale.x >= 0.0f || !this.m_bNegativHorizontalScale))
      return;
    CUnityUtils.FlipHorizontalGameObject(this.transform);
    this.m_bFlipped = true;
    this.SetChildsFlipped(true);
  }

  /// <summary>
  /// Undoes the mirror when the x scale is negative, or when it is positive on an object that
  /// started out negative.
  /// </summary>
  public virtual void ResetFlip()
  {
    Vector3 localScale = this.transform.localScale;
    if (localScale.x >= 0.0f && (this.transform.localScale.x <= 0.0f || !this.m_bNegativHorizontalScale))
      return;
    CUnityUtils.FlipHorizontalGameObject(this.transform);
    this.m_bFlipped = false;
    this.SetChildsFlipped(false);
  }

  /// <summary>
  /// GetComponentsInChildren also returns this object's own component, so its flag is set here as
  /// well.
  /// </summary>
  private void SetChildsFlipped(bool _flipped)
  {
    CCCGameObject[] children = this.gameObject.GetComponentsInChildren<CCCGameObject>();
    if (children == null)
      return;
    foreach (CCCGameObject child in children)
      child.Flipped = _flipped;
  }
}

/// <summary>
/// Asks for a number of ranked users starting at a given rank. Both ints are written in that order.
/// </summary>
public class CCCGetBestUsersRequest : CPluginMessage
{
  public int m_StartRank;
  public int m_Num;

  public CCCGetBestUsersRequest()
  {
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_Type = -100;
  }

  protected override void SerializeData()
  {
    this.Write(this.m_StartRank);
    this.Write(this.m_Num);
  }

  protected override void DeSerializeData()
  {
  }
}

/// <summary>
/// The reply to a friend lookup. Entries are keyed by user id.
/// </summary>
public class CCCGetFacebookFriendsReply : CPluginMessage
{
  public Dictionary<int, FBUserEntry> m_Entries;

  public CCCGetFacebookFriendsReply()
  {
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_Type = -61;
  }

  protected override void SerializeData()
  {
  }

  protected override void DeSerializeData()
  {
    int entryCount = this.ReadEntryCount();
    this.m_Entries = new Dictionary<int, FBUserEntry>(entryCount);
    for (int index = 0; index < entryCount; ++index)
    {
      FBUserEntry entry = new FBUserEntry();
      entry.DeSerializeData(this.m_MemStream);
      // Dictionary.Add throws if the same user id appears twice.
      this.m_Entries.Add(entry.m_UserId, entry);
    }
  }

  /// <summary>
  /// Each entry needs at least one byte, so a count greater than the bytes left in the message, or
  /// below zero, is rejected before any memory is allocated.
  /// </summary>
  private int ReadEntryCount()
  {
    int count = this.ReadInt();
    if (count < 0 || count > this.m_MemStream.Length - this.m_MemStream.Position)
      throw new InvalidDataException("Invalid entry count: " + count);
    return count;
  }
}

/// <summary>
/// Sends two lists, each written as its count followed by its items. Facebook ids are longs and the
/// other ids are ints.
/// </summary>
public class CCCGetFacebookFriendsRequest : CPluginMessage
{
  public List<long> m_FacebookIds = new List<long>(32);
  public List<int> m_Ids = new List<int>(32);

  public CCCGetFacebookFriendsRequest()
  {
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_Type = -60;
  }

  public void Clear()
  {
    this.m_FacebookIds.Clear();
    this.m_Ids.Clear();
  }

  protected override void SerializeData()
  {
    int facebookIdCount = this.m_FacebookIds.Count;
    this.Write(facebookIdCount);
    for (int index = 0; index < facebookIdCount; ++index)
      this.Write(this.m_FacebookIds[index]);
    int idCount = this.m_Ids.Count;
    this.Write(idCount);
    for (int index = 0; index < idCount; ++index)
      this.Write(this.m_Ids[index]);
  }

  protected override void DeSerializeData()
  {
  }
}

/// <summary>
/// The leaderboard ranking for one mode and user, together with the time until which it stays
/// valid.
/// </summary>
public class CCCGetLeaderboardReply : CPluginMessage
{
  public CCCGetLeaderboardRequest.Mode m_Mode;
  public int m_UserId;
  public DateTime m_UntilDate;
  public CCCLeaderboardUserData[] m_Ranking;

  public CCCGetLeaderboardReply()
  {
    this.m_Type = -32;
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_PluginId = (byte) 101;
  }

  protected override void DeSerializeData()
  {
    this.m_Mode = (CCCGetLeaderboardRequest.Mode) this.ReadInt();
    this.m_UserId = this.ReadInt();
    // The time arrives as milliseconds since the Unix epoch. A negative value is clamped to 0,
    // which gives the epoch itself.
    long ticks = (long) this.ReadDouble();
    if (ticks < 0L)
      ticks = 0L;
    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    this.m_UntilDate = new DateTime(epoch.Ticks + ticks * 10000L, DateTimeKind.Utc);
    CDralaviaDebug.LogWarning("Ranking Valid until:" + this.m_UntilDate.ToString());
    // The count is checked against the bytes remaining in the message before the array is created.
    this.m_Ranking = new CCCLeaderboardUserData[this.ReadEntryCount()];
    for (int index = 0; index < this.m_Ranking.Length; ++index)
    {
      this.m_Ranking[index] = new CCCLeaderboardUserData();
      this.m_Ranking[index].Id = this.ReadInt();
      this.m_Ranking[index].Rank = this.ReadInt();
      this.m_Ranking[index].Level = this.ReadInt();
      this.m_Ranking[index].Name = this.ReadString();
      this.m_Ranking[index].IsOnline = this.ReadBool();
      this.m_Ranking[index].Honour = this.ReadInt();
    }
  }

  private int ReadEntryCount()
  {
    int count = this.ReadInt();
    if (count < 0 || count > this.m_MemStream.Length - this.m_MemStream.Position)
      throw new InvalidDataException("Invalid entry count: " + count);
    return count;
  }

  protected override void SerializeData()
  {
  }
}

public class CCCGetLeaderboardRequest : CPluginMessage
{
  public CCCGetLeaderboardRequest.Mode m_Mode;
  public int m_UserId;
  public string m_CommonName;

  public CCCGetLeaderboardRequest()
  {
    this.m_Type = -33;
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_PluginId = (byte) 101;
  }

  protected override void DeSerializeData()
  {
  }

  /// <summary>
  /// The three search modes send a name to look for. All other modes send the user id.
  /// </summary>
  protected override void SerializeData()
  {
    this.Write((int) this.m_Mode);
    if (this.m_Mode == CCCGetLeaderboardRequest.Mode.SearchGlobal || this.m_Mode == CCCGetLeaderboardRequest.Mode.SearchWeekly || this.m_Mode == CCCGetLeaderboardRequest.Mode.SearchDaily)
      this.Write(this.m_CommonName);
    else
      this.Write(this.m_UserId);
  }

  public enum Mode
  {
    Global,
    Weekly,
    Daily,
    OnlyUser,
    SearchGlobal,
    SearchWeekly,
    SearchDaily,
    SearchOpponents,
    Invalid,
  }
}

/// <summary>
/// User records keyed by id. The reply ends with the extended-info flag, which is read after all
/// the records.
/// </summary>
public class CCCGetUserInfoReply : CPluginMessage
{
  public int m_RequestIdentifier;
  public Dictionary<int, CCCUserInfo> m_UserInfo;
  private bool m_bExtendedInfo;

  public CCCGetUserInfoReply()
  {
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_Type = -107;
  }

  protected override void SerializeData()
  {
  }

  protected override void DeSerializeData()
  {
    this.m_RequestIdentifier = this.ReadInt();
    int userCount = this.ReadInt();
    this.m_UserInfo = new Dictionary<int, CCCUserInfo>();
    for (int index = 0; index < userCount; ++index)
    {
      // Each slot starts with a presence flag. Slots marked absent are counted but carry no
      // fields, so the dictionary can hold fewer entries than the count.
      if (this.ReadBool())
      {
        CCCUserInfo userInfo = new CCCUserInfo();
        userInfo.Id = this.ReadInt();
        userInfo.Name = this.ReadString();
        userInfo.IsOnline = this.ReadBool();
        userInfo.Level = this.ReadInt();
        userInfo.Xp = this.ReadInt();
        userInfo.Honour = this.ReadInt();
        userInfo.Rank = this.ReadInt();
        userInfo.LastLogin = this.ReadTime();
        userInfo.Achievement = this.ReadInt();
        userInfo.Campaign = this.ReadInt();
        userInfo.Stars = this.ReadInt();
        userInfo.NumSyncMatches = this.ReadInt();
        userInfo.NumSyncMatchesWon = this.ReadInt();
        userInfo.NumSyncMatchesLost = this.ReadInt();
        userInfo.VC = this.ReadInt();
        userInfo.RC = this.ReadInt();
        this.m_UserInfo.Add(userInfo.Id, userInfo);
      }
    }
    this.m_bExtendedInfo = this.ReadBool();
  }
}

/// <summary>
/// m_Ids must not be null, since its length is written before the ids themselves.
/// </summary>
public class CCCGetUserInfoRequest : CPluginMessage
{
  public int[] m_Ids;
  public int m_RequestIdentifier;
  public bool m_bExtendedInfo;

  public CCCGetUserInfoRequest()
  {
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_Type = -108;
  }

  protected override void SerializeData()
  {
    this.Write(this.m_RequestIdentifier);
    this.Write(this.m_Ids.Length);
    foreach (int id in this.m_Ids)
      this.Write(id);
    this.Write(this.m_bExtendedInfo);
  }

  protected override void DeSerializeData()
  {
  }
}

/// <summary>
/// Pairs of user id and online flag. A repeated id makes Dictionary.Add throw.
/// </summary>
public class CCCGetUserOnlineReply : CPluginMessage
{
  public Dictionary<int, bool> m_UserOnline;

  public CCCGetUserOnlineReply()
  {
    this.m_Type = -30;
    this.m_eTargetPlugin = ETargetPlugin.CC;
    this.m_PluginId = (byte) 101;
  }

  protected override void DeSerializeData()
  {
    this.m_UserOnline = new Dictionary<int, bool>();
    int userCount = this.ReadInt();
    for (int index = 0; index < userCount; ++index)
    {
      int userId = this.ReadInt();
      bool isOnline = this.ReadBool();
      this.m_UserOnline.Add(userId, isOnline);
    }
  }

  protected override void SerializeData()
  {
  }
}
