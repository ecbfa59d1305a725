using System;
using System.Collections.Generic;

public class CPaymentManager : CDralaviaManagerBase
{
	public enum EState
	{
		ES_None,
		ES_Initializing,
		ES_Ready,
		ES_Purchasing,
		/// <summary>
		/// Alias with the same value as ES_Ready, so comparisons against either match.
		/// </summary>
		IDLE = ES_Ready
	}

	public enum EPurchaseResult
	{
		ER_Succeeded,
		ER_Failed
	}

	public const string ManagerName = "StorePaymentManager";

	private CPaymentHandler m_Handler;
	private string[] m_ProductIds;
	private EState m_State = EState.ES_None;
	private List<CPaymentProduct> m_Products = new List<CPaymentProduct>();
	private List<GooglePurchase> m_OwnedPurchases = new List<GooglePurchase>();
	/// <summary>
	/// Pending callback from CheckConsumableProducts; it is nulled before being invoked, so it runs
	/// at most once.
	/// </summary>
	private Action<bool> m_CheckConsumablesCallback;
	private string m_PurchasingProductId;
	/// <summary>
	/// Product of the last failed purchase; a later success for the same product is reported as a
	/// retry.
	/// </summary>
	private string m_LastFailedProductId;
	private bool m_bActiveRequestPurchase;
	/// <summary>
	/// Timeout in seconds for the active-request flag; -1 or any non-positive value disables the
	/// timeout.
	/// </summary>
	private float m_fActiveRequestPurchaseFallbackTimer = -1.0f;
	private float m_fActiveRequestPurchaseTime;

	public static CPaymentManager Instance
	{
		get { return CDralaviaMasterManager.Instance.Get<CPaymentManager>(); }
	}

	public bool ActiveRequestPurchase
	{
		get { return m_bActiveRequestPurchase; }
	}

	public EState GetState()
	{
		return m_State;
	}

	public List<CPaymentProduct> GetProducts()
	{
		return m_Products;
	}

	/// <summary>
	/// Always reports no currency code: returns false with an empty string.
	/// </summary>
	public bool GetCurrencyCode(out string _CurrencyCode)
	{
		_CurrencyCode = string.Empty;
		return false;
	}

	public void ChangeActiveRequestPurchaseFallbackTimer(float _Seconds)
	{
		m_fActiveRequestPurchaseFallbackTimer = _Seconds;
	}

	internal void Init(CPaymentHandler _Handler, string[] _ProductIds, string _PublicKey)
	{
		m_Handler = _Handler;
		m_ProductIds = _ProductIds;
		m_State = EState.ES_Initializing;
		GoogleIAB.init(_PublicKey);
	}

	public void PurchaseProduct(CPaymentProduct _Product)
	{
		// Requests are refused unless Ready, which also blocks a second purchase while one is in
		// progress.
		if (m_State != EState.ES_Ready || _Product == null)
		{
			CDralaviaDebug.LogWarning("PurchaseProduct not possible in state " + m_State);
			return;
		}
		m_State = EState.ES_Purchasing;
		m_PurchasingProductId = _Product.Identifier;
		// The flag stays true until a purchase event arrives or the fallback timer expires.
		m_bActiveRequestPurchase = true;
		m_fActiveRequestPurchaseTime = 0.0f;
		GoogleIAB.purchaseProduct(_Product.Identifier);
	}

	public void ConsumeProduct(string _ProductId)
	{
		// Removes every local entry for the product before consuming, so a later check without
		// refresh does not replay it.
		m_OwnedPurchases.RemoveAll(delegate(GooglePurchase _Purchase) { return _Purchase.productId == _ProductId; });
		GoogleIAB.consumeProduct(_ProductId);
	}

	public void CheckConsumableProducts(Action<bool> _Callback, bool _RefreshTransactions)
	{
		// A second call before the first finishes replaces the earlier callback, which is then
		// never invoked.
		m_CheckConsumablesCallback = _Callback;
		if (_RefreshTransactions)
		{
			// The answer arrives in OnQueryInventorySucceeded, which finishes the check.
			GoogleIAB.queryInventory(m_ProductIds);
		}
		else
		{
			FinishCheckConsumables();
		}
	}

	private void FinishCheckConsumables()
	{
		if (m_CheckConsumablesCallback == null)
		{
			return;
		}
		Action<bool> callback = m_CheckConsumablesCallback;
		m_CheckConsumablesCallback = null;

		// Iterates over a copy, so a ConsumeProduct call from inside PurchaseFinished can remove
		// entries without breaking the loop.
		List<GooglePurchase> owned = new List<GooglePurchase>(m_OwnedPurchases);
		foreach (GooglePurchase purchase in owned)
		{
			m_Handler.PurchaseFinished(EPurchaseResult.ER_Succeeded, new CPaymentAndroidTransaction(purchase), null, false);
		}
		// Reports true when at least one purchase was replayed. For example, two owned purchases
		// give two PurchaseFinished calls and then callback(true).
		callback(owned.Count > 0);
	}

	protected override void OnAddManager()
	{
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
	}

	protected override void OnRemoveManager()
	{
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		m_State = EState.ES_None;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		// Time counts only while a request is active. For example, with a 10-second timer and
		// 0.5-second frames, the flag clears after 20 frames. The state stays Purchasing until an
		// event arrives.
		if (m_bActiveRequestPurchase && m_fActiveRequestPurchaseFallbackTimer > 0.0f)
		{
			m_fActiveRequestPurchaseTime += aTimeElapsed;
			if (m_fActiveRequestPurchaseTime >= m_fActiveRequestPurchaseFallbackTimer)
			{
				CDralaviaDebug.LogWarning("ActiveRequestPurchase fallback after " + m_fActiveRequestPurchaseTime + "s");
				m_bActiveRequestPurchase = false;
			}
		}
	}

	private void OnBillingSupported()
	{
		GoogleIAB.queryInventory(m_ProductIds);
	}

	private void OnQueryInventorySucceeded(List<GooglePurchase> _Purchases, List<GoogleSkuInfo> _Skus)
	{
		// The owned list is replaced entirely by the query result.
		m_OwnedPurchases = new List<GooglePurchase>(_Purchases);
		m_Products = new List<CPaymentProduct>();
		foreach (GoogleSkuInfo sku in _Skus)
		{
			CPaymentProduct product = new CPaymentProduct();
			product.Identifier = sku.productId;
			// The price is not taken from the SKU, so FormattedPrice is always empty here.
			product.FormattedPrice = string.Empty;
			m_Products.Add(product);
		}

		// Only the first successful query moves to Ready and notifies the handler; later refreshes
		// do not notify it again.
		if (m_State == EState.ES_Initializing)
		{
			m_State = EState.ES_Ready;
			m_Handler.OnPurchaseReady(m_Products);
		}
		FinishCheckConsumables();
	}

	private void OnPurchaseSucceeded(GooglePurchase _Purchase)
	{
		// Computed before the failed ID is cleared below.
		bool isRetry = _Purchase.productId == m_LastFailedProductId;
		EndPurchase();
		m_LastFailedProductId = null;
		m_OwnedPurchases.Add(_Purchase);
		m_Handler.PurchaseFinished(EPurchaseResult.ER_Succeeded, new CPaymentAndroidTransaction(_Purchase), null, isRetry);
	}

	private void OnPurchaseFailed(string _Error)
	{
		// Recorded before EndPurchase clears the ID of the product being purchased.
		m_LastFailedProductId = m_PurchasingProductId;
		EndPurchase();
		m_Handler.PurchaseFinished(EPurchaseResult.ER_Failed, null, _Error, false);
	}

	/// <summary>
	/// Shared by success and failure: returns to Ready and ends the active request.
	/// </summary>
	private void EndPurchase()
	{
		m_State = EState.ES_Ready;
		m_PurchasingProductId = null;
		m_bActiveRequestPurchase = false;
	}
}
