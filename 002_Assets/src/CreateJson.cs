using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


public class CCCIxtaNoEvent
{
  public int m_Id;
  public string m_Name;
  public DateTime m_StartTime;
  public DateTime m_EndTime;
  public TimeSpan m_Duration;
  public bool m_OnePurchaseOffer;
  public bool m_Promote;
  public CCCIxtaNoOffer[] m_Offers;
  public CCCIxtaNoFilter[] m_Filters;

  public CCCIxtaNoEvent()
  {
  }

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

  public void DeSerialize(System.IO.Stream _Stream)
  {
    this.m_Id = CUtils.ReadFromStreamInt(_Stream);
    this.m_Name = CUtils.ReadFromStreamString(_Stream);
    long num = (long) CUtils.ReadFromStreamDouble(_Stream);
    DateTime dateTime1 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    this.m_StartTime = new DateTime(dateTime1.Ticks + num * 10000L, DateTimeKind.Utc);
    long ticks1 = (long) CUtils.ReadFromStreamDouble(_Stream);
    DateTime dateTime2 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    this.m_EndTime = new DateTime(dateTime2.Ticks + ticks1 * 10000L, DateTimeKind.Utc);
    this.m_Duration = TimeSpan.FromSeconds((double) (long) CUtils.ReadFromStreamDouble(_Stream));
    this.m_OnePurchaseOffer = CUtils.ReadFromStreamBool(_Stream);
    this.m_Promote = CUtils.ReadFromStreamBool(_Stream);
    int num1 = CCCIxtaNoEvent.ReadCount(_Stream);
    this.m_Offers = new CCCIxtaNoOffer[num1];
    for (int index = 0; index < num1; ++index)
    {
      this.m_Offers[index] = new CCCIxtaNoOffer();
      this.m_Offers[index].DeSerialize(_Stream);
    }
    int length = CCCIxtaNoEvent.ReadCount(_Stream);
    this.m_Filters = new CCCIxtaNoFilter[length];
    for (int index = 0; index < length; ++index)
    {
      this.m_Filters[index] = new CCCIxtaNoFilter();
      this.m_Filters[index].DeSerialize(_Stream);
    }
  }

  private static int ReadCount(System.IO.Stream _Stream)
  {
    int count = CUtils.ReadFromStreamInt(_Stream);
    if (count < 0 || (_Stream.CanSeek && count > _Stream.Length - _Stream.Position))
      throw new InvalidDataException("Invalid entry count: " + count);
    return count;
  }
}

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

public class CCCIxtaNoOffer
{
  public int m_Id;
  public int m_DefaultId;
  public int m_PremiumValue;
  public float m_Price;
  public string m_Currency;
  public string m_ProductIdentifier;
  public CCCIxtaNoOffer m_DefaultOffer;

  public CCCIxtaNoOffer()
  {
  }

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

internal class CCCIxtaNoPaymentManager : CDralaviaManagerBase
{
  private static CCCIxtaNoPaymentManager s_Instance;
  private CCCPurchase m_CurrentPurchase = new CCCPurchase();
  private Dictionary<int, CCCIxtaNoOffer> m_Offers = new Dictionary<int, CCCIxtaNoOffer>(16);
  private Dictionary<int, CCCIxtaNoEvent> m_Events = new Dictionary<int, CCCIxtaNoEvent>(16);
  private Dictionary<int, DateTime> m_Durations = new Dictionary<int, DateTime>(16);
  private List<int> m_PurchasedOneTimeEventIds = new List<int>(16);
  private float m_MinRequestDelay = 60f;
  private bool m_bDirty;
  private int m_RequestId;
  private float m_LastRequestTime;
  private float m_ManagerTime;
  private string m_Currency;
  private string m_Platform;
  private Dictionary<int, Action<CCCIxtaNoPaymentManager>> m_DataFreshActions;
  private List<string> m_ProductIds = new List<string>();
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

  public void SetCurrentPurchase(CCCPurchase _Purchase)
  {
    if (_Purchase != null)
      CDralaviaDebug.Log("XXX Set valid purchase");
    else
      CDralaviaDebug.Log("XXX reset valid purchase");
    this.m_CurrentPurchase = _Purchase;
    this.Save();
  }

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

  public void RefreshData(Action<CCCIxtaNoPaymentManager> _Action, bool _force)
  {
    if (_force || this.m_LastRequestTime + this.m_MinRequestDelay < this.m_ManagerTime || (this.m_DataFreshActions != null && this.m_DataFreshActions.Count > 0))
    {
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

  public List<CCCIxtaNoOffer> GetCurrentOffers(bool _MarkAsViewed)
  {
    if (!this.m_IsInCallback)
      CDralaviaDebug.LogError("GetCurrentOffers must be done in RefreshData-Callback!!!");
    DateTime time = CTimeManager.GetTime();
    List<int> intList = new List<int>(16);
    List<CCCIxtaNoOffer> ixtaNoOfferList = new List<CCCIxtaNoOffer>(16);
    foreach (KeyValuePair<int, CCCIxtaNoEvent> keyValuePair in this.m_Events)
    {
      if (!(keyValuePair.Value.m_StartTime > time) && !(keyValuePair.Value.m_EndTime < time) && (!this.IsFiltered(keyValuePair.Value) && keyValuePair.Value.m_Duration.TotalSeconds > 0.0))
      {
        DateTime dateTime;
        if (this.m_Durations.TryGetValue(keyValuePair.Value.m_Id, out dateTime))
        {
          if (dateTime < time)
            continue;
        }
        else if (_MarkAsViewed)
        {
          this.m_Durations[keyValuePair.Value.m_Id] = time + keyValuePair.Value.m_Duration;
          this.m_bDirty = true;
        }
        if (keyValuePair.Value.m_OnePurchaseOffer && this.IsPurchasable(keyValuePair.Value.m_Id) || !keyValuePair.Value.m_OnePurchaseOffer)
        {
          foreach (CCCIxtaNoOffer ixtaNoOffer in keyValuePair.Value.m_Offers)
          {
            ixtaNoOfferList.Add(ixtaNoOffer);
            intList.Add(ixtaNoOffer.m_DefaultId);
            ixtaNoOffer.m_DefaultOffer = this.GetOfferById(ixtaNoOffer.m_DefaultId);
          }
        }
      }
    }
    foreach (KeyValuePair<int, CCCIxtaNoOffer> keyValuePair in this.m_Offers)
    {
      if (!intList.Contains(keyValuePair.Key))
        ixtaNoOfferList.Add(keyValuePair.Value);
    }
    return ixtaNoOfferList;
  }

  private CCCIxtaNoOffer GetOfferById(int _Id)
  {
    if (this.m_Offers.ContainsKey(_Id))
      return this.m_Offers[_Id];
    return null;
  }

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

  public CCCIxtaNoEvent GetEventForOffer(CCCIxtaNoOffer _Offer)
  {
    foreach (KeyValuePair<int, CCCIxtaNoEvent> keyValuePair in this.m_Events)
    {
      if (keyValuePair.Value.m_Offers.Contains<CCCIxtaNoOffer>(_Offer))
        return keyValuePair.Value;
    }
    return null;
  }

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
    List<CCCIxtaNoOffer> ixtaNoOfferList = _Manager.GetCurrentOffers(false);
    CDralaviaDebug.Log("NumOffers: " + ixtaNoOfferList.Count);
  }

  private void SendRequest(int _RequestId)
  {
    CConnectionManager.Instance.AddPluginMessageHandler(new CNetObject.PluginMessageHandler(this.PluginMessageHandler));
    CCCPaymentInfoRequest cccPaymentInfoRequest = new CCCPaymentInfoRequest();
    cccPaymentInfoRequest.m_Identifier = _RequestId;
    cccPaymentInfoRequest.m_Platform = this.m_Platform;
    cccPaymentInfoRequest.m_Currency = this.m_Currency;
    cccPaymentInfoRequest.Send();
    CDralaviaDebug.Log("CCCPaymentInfoRequest: Platform: " + this.m_Platform + " Currency " + this.m_Currency + " ReqId: " + _RequestId);
  }

  private void PluginMessageHandler(CPluginMessage _Msg)
  {
    if (_Msg.m_eTargetPlugin != ETargetPlugin.CC || _Msg.m_PluginId != 101 || _Msg.m_Type != -40)
      return;
    CCCPaymentInfoReply cccPaymentInfoReply = (CCCPaymentInfoReply) _Msg;
    if (cccPaymentInfoReply == null)
      return;
    int requestIdentifier = cccPaymentInfoReply.m_RequestIdentifier;
    CDralaviaDebug.Log("CCCPaymentInfoReply: Platform: " + this.m_Platform + " Currency " + this.m_Currency + " ReqId: " + requestIdentifier);
    foreach (CCCIxtaNoEvent ixtaNoEvent in cccPaymentInfoReply.m_Events)
    {
      this.m_Events[ixtaNoEvent.m_Id] = ixtaNoEvent;
      if (ixtaNoEvent.m_Offers != null)
      {
        foreach (CCCIxtaNoOffer ixtaNoOffer in ixtaNoEvent.m_Offers)
          this.AddProductId(ixtaNoOffer.m_ProductIdentifier);
      }
    }
    foreach (CCCIxtaNoOffer ixtaNoOffer in cccPaymentInfoReply.m_Offers)
    {
      this.m_Offers[ixtaNoOffer.m_Id] = ixtaNoOffer;
      this.AddProductId(ixtaNoOffer.m_ProductIdentifier);
    }
    if (this.m_DataFreshActions == null)
      return;
    Action<CCCIxtaNoPaymentManager> action = null;
    if (!this.m_DataFreshActions.TryGetValue(requestIdentifier, out action))
      return;
    this.m_IsInCallback = true;
    if (action != null)
      action(this);
    this.m_DataFreshActions.Remove(requestIdentifier);
    this.m_IsInCallback = false;
  }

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

  public List<CCCIxtaNoOffer> GetAllOffers()
  {
    List<CCCIxtaNoOffer> ixtaNoOfferList = new List<CCCIxtaNoOffer>();
    foreach (KeyValuePair<int, CCCIxtaNoEvent> keyValuePair in this.m_Events)
    {
      foreach (CCCIxtaNoOffer ixtaNoOffer in keyValuePair.Value.m_Offers)
      {
        ixtaNoOffer.m_DefaultOffer = this.GetOfferById(ixtaNoOffer.m_DefaultId);
        ixtaNoOfferList.Add(ixtaNoOffer);
      }
    }
    foreach (KeyValuePair<int, CCCIxtaNoOffer> keyValuePair in this.m_Offers)
      ixtaNoOfferList.Add(keyValuePair.Value);
    return ixtaNoOfferList;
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

  public void Load()
  {
    byte[] dataBlock1 = CCCLocalDataStorage.Instance.GetDataBlock((byte) 17);
    if (dataBlock1 != null && dataBlock1.Length > 0)
    {
      MemoryStream _Stream = new MemoryStream(dataBlock1);
      this.DeSerialize(_Stream);
    }
    byte[] dataBlock2 = CCCLocalDataStorage.Instance.GetDataBlock((byte) 18);
    if (dataBlock2 == null || dataBlock2.Length <= 0)
      return;
    MemoryStream _Stream1 = new MemoryStream(dataBlock2);
    if (!CUtils.ReadFromStreamBool(_Stream1))
      return;
    this.m_CurrentPurchase = new CCCPurchase();
    this.m_CurrentPurchase.DeSerialize(_Stream1);
  }

  public void Save()
  {
    MemoryStream memoryStream1 = new MemoryStream();
    this.Serialize(memoryStream1);
    CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte) 17, memoryStream1.ToArray(), (int) memoryStream1.Length);
    MemoryStream memoryStream2 = new MemoryStream();
    if (this.m_CurrentPurchase != null)
    {
      CUtils.WriteToStream(memoryStream2, true);
      this.m_CurrentPurchase.Serialize(memoryStream2);
    }
    else
      CUtils.WriteToStream(memoryStream2, false);
    CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte) 18, memoryStream2.ToArray(), (int) memoryStream2.Length);
    CCCLocalDataStorage.Instance.Flush();
  }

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
    foreach (KeyValuePair<int, DateTime> keyValuePair in this.m_Durations)
    {
      CUtils.WriteToStream(_Stream, keyValuePair.Key);
      CUtils.WriteToStream(_Stream, keyValuePair.Value.Ticks);
    }
  }

  protected void DeSerialize(Stream _Stream)
  {
    this.m_PurchasedOneTimeEventIds.Clear();
    int num1 = CUtils.ReadFromStreamInt(_Stream);
    for (int index = 0; index < num1; ++index)
      this.m_PurchasedOneTimeEventIds.Add(CUtils.ReadFromStreamInt(_Stream));
    this.m_Durations.Clear();
    int num2 = CUtils.ReadFromStreamInt(_Stream);
    for (int index = 0; index < num2; ++index)
      this.m_Durations.Add(CUtils.ReadFromStreamInt(_Stream), new DateTime(CUtils.ReadFromStreamLong(_Stream), DateTimeKind.Utc));
  }
}

[System.Reflection.ObfuscationAttribute(Exclude=true)]
public class CCCGameObject : MonoBehaviour
{
  protected tk2dSprite[] m_Sprites;
  protected Color m_cVertexColorStandard = Color.white;
  protected Color m_cVertexColor;
  protected bool m_bVertecColorOverride;
  protected Color m_cVertexColorOverride;
  protected bool m_bColorEffect;
  protected float m_fColorEffectTimer;
  protected int m_uiColorEffectNum;
  protected Color m_cVertexColorEffect;
  private bool m_bStarted;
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

  public void ManualStart()
  {
    if (!this.m_bStarted)
      this.Start();
    this.m_bStarted = true;
  }

  protected virtual void Awake()
  {
    this.m_cVertexColor = this.m_cVertexColorStandard;
    this.m_cVertexColorOverride = this.m_cVertexColor;
    this.m_cVertexColorEffect = this.m_cVertexColor;
    if (this.transform.localScale.x >= 0.0f)
      return;
    this.m_bNegativHorizontalScale = true;
  }

  protected virtual void Start()
  {
    List<string> aIgnoreList = new List<string>();
    aIgnoreList.Add("ChildComponents");
    aIgnoreList.Add("EffectParent");
    aIgnoreList.Add("PiratesShip");
    List<tk2dSprite> scripts = CUnityUtils.GetScripts<tk2dSprite>(this.transform, aIgnoreList);
    this.m_Sprites = scripts.ToArray();
  }

  protected virtual void Update()
  {
    this.UpdateVertexEffect();
  }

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

  public virtual void FlipHorizontal()
  {
    Vector3 localScale = this.transform.localScale;
    if (localScale.x <= 0.0f && (this.transform.localScale.x >= 0.0f || !this.m_bNegativHorizontalScale))
      return;
    CUnityUtils.FlipHorizontalGameObject(this.transform);
    this.m_bFlipped = true;
    this.SetChildsFlipped(true);
  }

  public virtual void ResetFlip()
  {
    Vector3 localScale = this.transform.localScale;
    if (localScale.x >= 0.0f && (this.transform.localScale.x <= 0.0f || !this.m_bNegativHorizontalScale))
      return;
    CUnityUtils.FlipHorizontalGameObject(this.transform);
    this.m_bFlipped = false;
    this.SetChildsFlipped(false);
  }

  private void SetChildsFlipped(bool _flipped)
  {
    CCCGameObject[] componentsInChildren = this.gameObject.GetComponentsInChildren<CCCGameObject>();
    if (componentsInChildren == null)
      return;
    foreach (CCCGameObject cccGameObject in componentsInChildren)
      cccGameObject.Flipped = _flipped;
  }
}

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
    int capacity = this.ReadEntryCount();
    this.m_Entries = new Dictionary<int, FBUserEntry>(capacity);
    for (int index = 0; index < capacity; ++index)
    {
      FBUserEntry fbUserEntry = new FBUserEntry();
      fbUserEntry.DeSerializeData(this.m_MemStream);
      this.m_Entries.Add(fbUserEntry.m_UserId, fbUserEntry);
    }
  }

  private int ReadEntryCount()
  {
    int count = this.ReadInt();
    if (count < 0 || count > this.m_MemStream.Length - this.m_MemStream.Position)
      throw new InvalidDataException("Invalid entry count: " + count);
    return count;
  }
}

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
    int count1 = this.m_FacebookIds.Count;
    this.Write(count1);
    for (int index = 0; index < count1; ++index)
      this.Write(this.m_FacebookIds[index]);
    int count2 = this.m_Ids.Count;
    this.Write(count2);
    for (int index = 0; index < count2; ++index)
      this.Write(this.m_Ids[index]);
  }

  protected override void DeSerializeData()
  {
  }
}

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
    long ticks = (long) this.ReadDouble();
    if (ticks < 0L)
      ticks = 0L;
    DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    this.m_UntilDate = new DateTime(dateTime.Ticks + ticks * 10000L, DateTimeKind.Utc);
    CDralaviaDebug.LogWarning("Ranking Valid until:" + this.m_UntilDate.ToString());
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
    int num = this.ReadInt();
    this.m_UserInfo = new Dictionary<int, CCCUserInfo>();
    for (int index = 0; index < num; ++index)
    {
      if (this.ReadBool())
      {
        CCCUserInfo cccUserInfo = new CCCUserInfo();
        cccUserInfo.Id = this.ReadInt();
        cccUserInfo.Name = this.ReadString();
        cccUserInfo.IsOnline = this.ReadBool();
        cccUserInfo.Level = this.ReadInt();
        cccUserInfo.Xp = this.ReadInt();
        cccUserInfo.Honour = this.ReadInt();
        cccUserInfo.Rank = this.ReadInt();
        cccUserInfo.LastLogin = this.ReadTime();
        cccUserInfo.Achievement = this.ReadInt();
        cccUserInfo.Campaign = this.ReadInt();
        cccUserInfo.Stars = this.ReadInt();
        cccUserInfo.NumSyncMatches = this.ReadInt();
        cccUserInfo.NumSyncMatchesWon = this.ReadInt();
        cccUserInfo.NumSyncMatchesLost = this.ReadInt();
        cccUserInfo.VC = this.ReadInt();
        cccUserInfo.RC = this.ReadInt();
        this.m_UserInfo.Add(cccUserInfo.Id, cccUserInfo);
      }
    }
    this.m_bExtendedInfo = this.ReadBool();
  }
}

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
    int num = this.ReadInt();
    for (int index = 0; index < num; ++index)
    {
      int key = this.ReadInt();
      bool flag = this.ReadBool();
      this.m_UserOnline.Add(key, flag);
    }
  }

  protected override void SerializeData()
  {
  }
}
