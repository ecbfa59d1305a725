/*
 * Client-side purchase flow built on the base payment handler. Once the store is ready it runs a
 * deferred consumable check and forwards the currency code. A successful store purchase becomes a
 * server validation request; the transaction and the request are parked in two lists keyed by
 * transaction id until the reply reaches PluginMessageHandler and EvaluatePurchaseValidation. A
 * validated purchase credits premium coins and consumes the product. A local current-purchase
 * object held by the IxtaNo payment manager links these steps, and RetryPurchaseStatus keeps a
 * retried purchase from being started twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CCCPaymentHandler : CPaymentHandler
{
	/// <summary>
	/// Cached delegate for SortOffersFunc, so GetDefaultOffers builds the Comparison only on its
	/// first call.
	/// </summary>
	private static Comparison<CCCIxtaNoOffer> s_cmpSortOffersFuncCache;
	/// <summary>
	/// Backing field for CheckPurchasePending; PurchaseFinished clears it whenever a purchase
	/// result arrives.
	/// </summary>
	private bool m_bCheckPurchasePending = false;

	/// <summary>
	/// True means a consumable check is still owed. It starts true so the first PurchaseReady runs
	/// the check, and it is set back to true whenever the check cannot run yet.
	/// </summary>
	protected bool m_bCheckConsumables = true;
	/// <summary>
	/// Transactions sent for server validation that are waiting for their reply; they are matched
	/// by Identifier and removed in EvaluatePurchaseValidation.
	/// </summary>
	protected List<CPaymentTransaction> m_TmpSavedTransactionForValidation = new List<CPaymentTransaction>();
	/// <summary>
	/// Sent validation requests, kept alongside the list above and matched by m_TransactionId so
	/// that the CRC in the reply can be compared with the one sent.
	/// </summary>
	protected List<CCCPMPurchaseValidationRequest> m_TmpSavedValidationRequest = new List<CCCPMPurchaseValidationRequest>();

	/// <summary>
	/// Disabled means no retry is running; RetryPurchase switches it to Active and PurchaseFinished
	/// switches it back.
	/// </summary>
	private RetryPurchaseStatus m_RetryPurchaseStatus = RetryPurchaseStatus.Disabled;

	#region properties

	public RetryPurchaseStatus RetryPurchaseStatus
	{
		get { return m_RetryPurchaseStatus; }
		set
		{
			m_RetryPurchaseStatus = value;
			CDralaviaDebug.Log("RetryPurchaseStatus: " + m_RetryPurchaseStatus);
		}
	}

	public bool CheckPurchasePending
	{
		get
		{
			return m_bCheckPurchasePending;
		}
		set
		{
			m_bCheckPurchasePending = value;
			CDralaviaDebug.Log("CheckPurchasePending: " + m_bCheckPurchasePending);
		}
	}

	/// <summary>
	/// The instance.
	/// </summary>
	public new static CCCPaymentHandler Instance
	{
		// Lazily creates the shared instance in the base class's static slot. If that slot already
		// holds a plain CPaymentHandler, the 'as' cast returns null.
		get
		{
			if (CPaymentHandler.s_Instance == null)
			{
				CPaymentHandler.s_Instance = new CCCPaymentHandler();
			}
			return CPaymentHandler.s_Instance as CCCPaymentHandler;
		}
	}
	#endregion

	/// <summary>
	/// Registering here means validation replies reach PluginMessageHandler as soon as the instance
	/// exists.
	/// </summary>
	protected CCCPaymentHandler()
	{
		// register plugin message handler
		CConnectionManager.Instance.AddPluginMessageHandler(this.PluginMessageHandler);
	}

	public override void EndPayment()
	{
		base.EndPayment();

		// Undoes the registration from the constructor, so replies are no longer routed here once
		// payment has ended.
		CConnectionManager.Instance.RemovePluginMessageHandler(this.PluginMessageHandler);
	}

	/// <summary>
	/// Called when the store's product list is ready: it logs each product, runs a pending
	/// consumable check and hands the store currency code to the IxtaNo manager.
	/// </summary>
	protected override void PurchaseReady(List<CPaymentProduct> products)
	{
		foreach (CPaymentProduct product in products)
		{
			CDralaviaDebug.Log("PaymentProduct ready: " + product.Identifier);
		}

		// Only runs when a check is still owed, so repeated ready events do not check twice.
		if (this.m_bCheckConsumables)
		{		
			CheckConsumableProducts();
		}

		//Get currency code and set it on the payment manager
		string currencyCode = string.Empty;
		bool availabled = CPaymentManager.Instance.GetCurrencyCode(out currencyCode);
		if (availabled == false)
		{
			CDralaviaDebug.LogError("payment handler: currency code failed");
		}

		// The currency is forwarded even when GetCurrencyCode reports failure.
		if (CCCIxtaNoPaymentManager.Instance != null)
		{
			CCCIxtaNoPaymentManager.Instance.SetCurrency(currencyCode);
		}
	}

	/// <summary>
	/// While the base tutorial is active, the check is deferred by leaving m_bCheckConsumables
	/// true, so a later call picks it up.
	/// </summary>
	public void CheckConsumableProducts()
	{
		if (CCCTutorialManager.IsBaseTutorialActiveStatic() == false)
		{
			CheckConsumableProducts(false);
		}
		else
		{
			this.m_bCheckConsumables = true;
		}
	}

	public void CheckConsumableProducts(bool _refreshTransactions)
	{
		// A forced refresh always proceeds; an unforced call skips when the check has already been
		// handed off.
		if (_refreshTransactions == false &&
		    this.m_bCheckConsumables == false)
		{
			CDralaviaDebug.LogWarning("check consumables already done!");
			return;
		}

		if (CPaymentManager.Instance != null &&
		    CPaymentManager.Instance.GetState() == CPaymentManager.EState.ES_Ready)
		{
			CDralaviaDebug.Log("try CheckConsumableProducts: " + _refreshTransactions);
			CPaymentManager.Instance.CheckConsumableProducts(OnCheckConsumableProducts, _refreshTransactions);
			// The flag is cleared only after a ready CPaymentManager has accepted the check;
			// otherwise the else branch keeps it true so the check is retried.
			this.m_bCheckConsumables = false;
		}
		else
		{	
			this.m_bCheckConsumables = true;
		}

	}

	/// <summary>
	/// Callback for the consumable check. If the store reports no purchased product but a local
	/// purchase object remains, that object is reported (only when it held coins) and cleared, so
	/// the next purchase starts without it.
	/// </summary>
	protected void OnCheckConsumableProducts(bool _productPurchased)
	{
		CDralaviaDebug.Log("OnCheckConsumableProducts");

		// Check variant for delete old purchase objects
		if (CCCIxtaNoPaymentManager.Instance == null)
		{
			CDralaviaDebug.LogError("CCCIxtaNoPaymentManager not exists");
			return;
		}
		
		CCCPurchase currentPurchase = CCCIxtaNoPaymentManager.Instance.GetCurrentPurchase();
		if (_productPurchased == false &&
		    currentPurchase != null)
		{
			if (currentPurchase.m_Coins > 0 &&
			    CCCKPIManager.Instance != null)
			{
				CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
				                                , CCCAppInfo.BundleIdentifier
				                                , CCCAppInfo.BuildNumber
				                                , CCCAppInfo.Version
				                                , "Warning Code 0x401 (DeleteLocalPurchaseObj): "
				                                + "(local) transaction id: " + currentPurchase.m_TransactionId
				                                + ", (local) coins: " + currentPurchase.m_Coins
				                                + ", (local) price: " + currentPurchase.m_Price);
			}
				
			CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(null);
			CDralaviaDebug.LogWarning("OnCheckConsumableProducts: delete local purchase obj");
		}
	}

	static int SortOffersFunc(CCCIxtaNoOffer _l, CCCIxtaNoOffer _r)
	{
		// Sorts ascending by premium value; for example, comparing 500 with 1200 returns -700, so
		// the 500 offer comes first.
		return _l.m_PremiumValue - _r.m_PremiumValue;
	}

	/// <summary>
	/// Any result first ends an active retry and clears the pending-check flag; the work then
	/// branches on success versus failure or cancellation.
	/// </summary>
	public override void PurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg, bool _IsRetry)
	{
		if (this.RetryPurchaseStatus == RetryPurchaseStatus.Active)
		{
			this.RetryPurchaseStatus = RetryPurchaseStatus.Disabled;
		}

		// reset check purchase pending
		if (CheckPurchasePending)
		{
			CheckPurchasePending = false;
		}

		if (result == CPaymentManager.EPurchaseResult.ER_Succeeded)
		{
			if (trans != null)
			{
				CDralaviaDebug.Log("Trans != null");

				// A success branches on the local purchase object. An object that already holds a
				// transaction id was credited by AddValidPurchase, so the product is only
				// consumed. No object means there is nothing to credit, so the product is consumed
				// as well. Otherwise the transaction goes to server validation.
				CCCPurchase currentPurchase = CCCIxtaNoPaymentManager.Instance.GetCurrentPurchase();
				if (currentPurchase == null)
				{
					CDralaviaDebug.Log("currentPurchase is null");
				}

				if (currentPurchase != null &&
				    currentPurchase.m_TransactionId != null && 
				    currentPurchase.m_TransactionId != string.Empty)
				{
					CDralaviaDebug.Log("purchase case: saved succeeded purchaseObj recognised");
		
					if (CCCKPIManager.Instance != null)
					{
						CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
						                                , CCCAppInfo.BundleIdentifier
						                                , CCCAppInfo.BuildNumber
						                                , CCCAppInfo.Version
						                                , "Error Code 0x102: " + " transaction id: " + trans.Identifier + ", product identifier: " + trans.ProductIdentifier);
					}

					CPaymentManager.Instance.ConsumeProduct(trans.ProductIdentifier);
					CDralaviaDebug.Log("purchase case: consume product");

					if (trans.ProductIdentifier != currentPurchase.m_ProductId)
					{
						CDralaviaDebug.LogError("Purchase Error; ProductId not equal");
					}

					CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(null);
					CDralaviaDebug.Log("purchase case: delete purchaseObj");
					return;
				}
				else if (currentPurchase == null)
				{
					CDralaviaDebug.Log("purchase case: no purchaseObj exists");
		
					if (CCCKPIManager.Instance != null)
					{
						CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
						                                , CCCAppInfo.BundleIdentifier
						                                , CCCAppInfo.BuildNumber
						                                , CCCAppInfo.Version
						                                , "Warning Code 0x100: " + " transaction id: " + trans.Identifier + ", product identifier: " + trans.ProductIdentifier);
					}

					// Consumed without crediting any coins, and Warning 0x100 is reported.
					CPaymentManager.Instance.ConsumeProduct(trans.ProductIdentifier);
					CDralaviaDebug.Log("purchase case: consume product");
					return;
				}
				else
				{
					bool bServerValidRequest = false;
					CDralaviaDebug.Log("bServerValidRequest = false");

					try
					{
						// Only Android transactions are handled here. For any other type the cast
						// yields null, reading State throws, and the catch leaves
						// bServerValidRequest false, so Warning 0x110 is reported.
						CPaymentAndroidTransaction androidTransaction = trans as CPaymentAndroidTransaction;
					
						// A transaction in any other state is not validated and also ends in the
						// 0x110 warning.
						if (androidTransaction.State == GooglePurchase.GooglePurchaseState.Purchased)
						{
							CDralaviaDebug.Log("Server Request Message: "
							              + "StorePackage " + trans.ProductIdentifier
							              + " BundleId " + androidTransaction.PackageName
							              + " TransactionId " + trans.Identifier
							              + " Token " + androidTransaction.Token
							              + " Signature " + androidTransaction.Signature);
							CDralaviaDebug.Log("Json: " + androidTransaction.OriginalJson);

							CCCPMPurchaseValidationAndroidRequest request = new CCCPMPurchaseValidationAndroidRequest();
							request.m_IsRetry = _IsRetry;
							request.m_Signature = androidTransaction.Signature;
							// A checksum of the purchase token is sent, and
							// EvaluatePurchaseValidation later compares it with the CRC echoed in
							// the reply.
							request.m_CRC = (int)CChecksumCalculator.Instance.ComputeChecksum(androidTransaction.Token);
							request.m_Json = androidTransaction.OriginalJson;

							// Both the transaction and the request are saved before sending, so
							// the reply, matched by transaction id, can find both entries.
							m_TmpSavedTransactionForValidation.Add(trans);

							request.m_TransactionId = trans.Identifier;
							this.m_TmpSavedValidationRequest.Add(request);
							request.Send();
							bServerValidRequest = true;
						}
						else
						{
							CDralaviaDebug.LogWarning("Not purchased!!! ");
						}
						
					}
					catch (Exception e)
					{
						CDralaviaDebug.LogError("Exception generated during purchase request: " + e.ToString());
					}

					if (bServerValidRequest)
					{
						CDralaviaDebug.Log("PurchaseFinished: SendServerValidationRequest -> "
						              + trans.Identifier + "; " + trans.ProductIdentifier);
					}
					else if (CCCKPIManager.Instance != null)
					{
						CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
						                                , CCCAppInfo.BundleIdentifier
						                                , CCCAppInfo.BuildNumber
						                                , CCCAppInfo.Version
						                                , "Warning Code 0x110 (SendServerValidationRequest): " + " transaction id: " + trans.Identifier + ", product identifier: " + trans.ProductIdentifier);
					}
				}
				
			}
			else
			{
				// With a null transaction nothing is consumed and the local purchase object is
				// kept.
				CDralaviaDebug.Log("PurchaseFinished: transaction is null");
			}


		}
		else
		{
			bool bRetryPossible = false;

			if (result == CPaymentManager.EPurchaseResult.ER_Failed)
			{
				CDralaviaDebug.Log("PurchaseFinished: failed");

				try
				{
					if ( msg != null)
					{

						// msg is parsed as JSON, and a 'response' of -1002 (which MiniJson yields
						// as a double) marks the failure as retryable. A parse error, or a missing
						// key that makes GetType throw on null, falls into the catch and disables
						// the retry.
						Hashtable messageObject = (Hashtable)MiniJsonExtensions.hashtableFromJson(msg);

						CDralaviaDebug.Log("response: " + messageObject["response"]);

						if (messageObject["response"].GetType() == typeof(double) &&
						    Convert.ToDouble(messageObject["response"]) == -1002d)
						{
							bRetryPossible = true;
						} 
					}

				}
				catch (Exception e)
				{
					bRetryPossible = false;
					CDralaviaDebug.LogWarning("parse 'purchase failed message' failed: " + e.Message);
				}
			}
			else
			{
				CDralaviaDebug.Log("PurchaseFinished: cancelled");
			}

			// Without a retry the local purchase object is dropped; with a retry it is kept,
			// because RetryPurchase reads its product id.
			if (bRetryPossible)
			{
				RetryPurchase();
			}
			else
			{
				CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(null);
				CDralaviaDebug.Log("purchase case: delete purchaseObj");
			}
		}

		if (msg != null && msg != string.Empty)
		{
			CDralaviaDebug.Log("Purchase Message: " + msg);
		}
	}

	/// <summary>
	/// Buys again the product named by the current purchase object. It returns early unless the
	/// status is Disabled, so a second retry cannot start while one is Active; PurchaseFinished
	/// sets the status back to Disabled when the retried purchase reports.
	/// </summary>
	protected void RetryPurchase()
	{
		if (this.RetryPurchaseStatus != RetryPurchaseStatus.Disabled)
		{
			return;
		}
		
		this.RetryPurchaseStatus = RetryPurchaseStatus.Active;
		
		CDralaviaDebug.Log("RetryPurchase");
		CCCPurchase currentPurchase = CCCIxtaNoPaymentManager.Instance.GetCurrentPurchase();

		List<CPaymentProduct> products = CPaymentManager.Instance.GetProducts();
		// Every store product whose Identifier equals the saved m_ProductId is purchased again.
		if (products != null)
		{
			foreach (CPaymentProduct product in products)
			{
				if (product.Identifier == currentPurchase.m_ProductId)
				{
					CPaymentManager.Instance.PurchaseProduct(product);
				}
			}
		}
	}


	/// <summary>
	/// Handles the server's validation reply. The saved transaction and request are looked up by
	/// the reply's transaction id. The purchase is credited only when the status is Purchased, the
	/// ids agree and, if a request was saved, the echoed CRC matches. A rejected purchase is
	/// reported and consumed, and the local object is cleared. In both cases the saved entries are
	/// removed.
	/// </summary>
	public void EvaluatePurchaseValidation(CCCPMPurchaseValidationReply _reply)
	{
		CDralaviaDebug.Log("EvaluatePurchaseValidation");

		CPaymentTransaction tmpTransaction = GetTmpSavedTransaction(_reply.m_TransactionId);
		CCCPMPurchaseValidationRequest tmpRequest = GetTmpSavedValidationRequests(_reply.m_TransactionId);

		if (tmpTransaction != null)
		{
			if (_reply.m_PurchaseStatus == PurchaseValidationStatus.Purchased &&
			    _reply.m_TransactionId == tmpTransaction.Identifier)
			{
				bool bCRCCheck = false, bCRCCorrect = false;

				if (tmpRequest != null)
				{
					bCRCCheck = true;						
					if (_reply.m_CRC == tmpRequest.m_CRC)
					{
						bCRCCorrect = true;
					}
					else
					{
						CDralaviaDebug.Log("CRC Check failed " + _reply.m_CRC + " vs " + tmpRequest.m_CRC);
					}
				}

				// Passes when no request was saved, since there is nothing to compare, or when the
				// CRCs match; for example, sent 12345 with echoed 12345 passes, while echoed 12346
				// fails.
				if (!bCRCCheck || (bCRCCheck && bCRCCorrect != false))
				{
					CDralaviaDebug.Log("Purchase valid!");
					AddValidPurchase(tmpTransaction);
				}
				else
				{
					if (CCCKPIManager.Instance != null)
					{
						if (bCRCCheck)
						{
							CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
							                                , CCCAppInfo.BundleIdentifier
							                                , CCCAppInfo.BuildNumber
							                                , CCCAppInfo.Version
							                                , "Warning Code 0x115 (CrcCheck Invalid): " + " transaction id: " + tmpTransaction.Identifier + ", product id: " + tmpTransaction.ProductIdentifier);
						}
						else
						{
							CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
							                                , CCCAppInfo.BundleIdentifier
							                                , CCCAppInfo.BuildNumber
							                                , CCCAppInfo.Version
							                                , "Warning Code 0x116 (CrcCheck Error): " + " transaction id: " + tmpTransaction.Identifier + ", product id: " + tmpTransaction.ProductIdentifier);
						}
					}

						
					// A rejected purchase is still consumed, which closes the store transaction
					// without crediting any coins.
					CPaymentManager.Instance.ConsumeProduct(tmpTransaction.ProductIdentifier);
					CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(null);
					CDralaviaDebug.Log("purchase crc invalid!!! purchase case: delete purchaseObj");
				}
			}
			else
			{
				if (CCCKPIManager.Instance != null)
				{
					CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
					                                , CCCAppInfo.BundleIdentifier
					                                , CCCAppInfo.BuildNumber
					                                , CCCAppInfo.Version
					                                , "Warning Code 0x117 (Purchase Invalid): " + " transaction id: " + tmpTransaction.Identifier + ", product id: " + tmpTransaction.ProductIdentifier);
				}
				
				CPaymentManager.Instance.ConsumeProduct(tmpTransaction.ProductIdentifier);
				CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(null);
				CDralaviaDebug.Log("purchase invalid!!! purchase case: delete purchaseObj; PurchaseStatus " + _reply.m_PurchaseStatus + " ReplyTransId " + _reply.m_TransactionId + " savedTransId " + tmpTransaction.Identifier);
			}

			// Removing both entries ends validation for this id. Remove(null) on the request list
			// just returns false when no request was saved.
			m_TmpSavedTransactionForValidation.Remove(tmpTransaction);
			m_TmpSavedValidationRequest.Remove(tmpRequest);
		
		}
		else if (CCCKPIManager.Instance != null)
		{
				// A reply with no saved transaction, such as a duplicate reply after removal, is
				// only reported as Error 0x112.
				CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
				                                , CCCAppInfo.BundleIdentifier
				                                , CCCAppInfo.BuildNumber
				                                , CCCAppInfo.Version
				                                , "Error Code 0x112 (EvaluatePurchaseValidation): " + " transaction id: " + _reply.m_TransactionId + ", Crc: " + _reply.m_CRC);
		}



	}
	#region helper methods

	/// <summary>
	/// Linear search that returns the first saved transaction whose Identifier equals the id, or
	/// null.
	/// </summary>
	protected CPaymentTransaction GetTmpSavedTransaction(string _transactionId)
	{
		if (m_TmpSavedTransactionForValidation != null)
		{
			foreach (CPaymentTransaction transaction in m_TmpSavedTransactionForValidation)
			{
				if (transaction.Identifier == _transactionId)
				{
					return transaction;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search that returns the first saved request with a matching m_TransactionId, or null.
	/// </summary>
	protected CCCPMPurchaseValidationRequest GetTmpSavedValidationRequests(string _transactionId)
	{
		if (m_TmpSavedValidationRequest != null)
		{
			foreach (CCCPMPurchaseValidationRequest request in m_TmpSavedValidationRequest)
			{
				if (request.m_TransactionId == _transactionId)
				{
					return request;
				}
			}
		}
		return null;
	}

    /// <summary>
    /// Credits a validated transaction. It repairs or recreates the local purchase object, adds its
    /// coins, marks player info dirty, refreshes the UI, records the KPI purchase, shows a popup,
    /// and then consumes the product and clears the object. An empty transaction only reports Error
    /// 0x203.
    /// </summary>
    protected void AddValidPurchase(CPaymentTransaction trans)
    {
        if(trans == null || trans.Identifier == null || trans.Identifier == string.Empty) 
        {
            CDralaviaDebug.LogError("transaction object null");

			if (CCCKPIManager.Instance != null)
			{
				CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
				                                , CCCAppInfo.BundleIdentifier
				                                , CCCAppInfo.BuildNumber
				                                , CCCAppInfo.Version
				                                , "Error Code 0x203 (Transaction invalid): ");
			}

        }
        else
        {
			CDralaviaDebug.Log("PurchaseFinished: " + trans.Identifier + "; " + trans.ProductIdentifier);

			// Returns before any crediting if a manager is missing, so the product is not consumed
			// and the object is not cleared.
			if (CGameManager.Instance == null ||
			    CCCIxtaNoPaymentManager.Instance == null ||
			    CPaymentManager.Instance == null)
			{
				CDralaviaDebug.LogError("one or more managers are missing");
				return;
			}

			CCCBasePlayer player = CGameManager.Instance.LocalPlayer;
            if (player != null)
            {
				CCCPurchase currentPurchase = CCCIxtaNoPaymentManager.Instance.GetCurrentPurchase();
				// If no local object exists, a new one is created; the repair step below then
				// fills it from static offer data.
				if (currentPurchase == null)
				{
					// recover internal purchase obj
					currentPurchase = new CCCPurchase();
					CDralaviaDebug.LogWarning("Create clean purchase object!");
				}

				// fix invalid purchase obj
				if (currentPurchase.m_Coins <= 0 ||
				    currentPurchase.m_TextLocaId <= 0 ||
				    currentPurchase.m_Price <= 0)
				{
					int textLocaId = 0;
					int premiumCoins = 0;
					float price = 0;

					// If no offer matches, all three values come back as 0, so the repaired fields
					// stay at 0 and no coins are added.
					GetPackageStaticInfo(trans.ProductIdentifier, out textLocaId, out premiumCoins, out price);
					CDralaviaDebug.Log("static TextId: " + textLocaId + " static Coins: " + premiumCoins + " static price: " + price);

					bool errorHappened = false;
					if (currentPurchase.m_Coins <= 0)
					{
						currentPurchase.m_Coins = premiumCoins;
						errorHappened = true;
					}
					if (currentPurchase.m_TextLocaId <= 0)
					{
						currentPurchase.m_TextLocaId = textLocaId;
					}
					if (currentPurchase.m_Price <= 0)
					{
						currentPurchase.m_Price = price;
						errorHappened = true;
					}

					if (errorHappened &&
					    CCCKPIManager.Instance != null)
					{
						CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
						                                , CCCAppInfo.BundleIdentifier
						                                , CCCAppInfo.BuildNumber
						                                , CCCAppInfo.Version
						                                , "Error Code 0x300 (PremiumCoins): " + "transaction id: " + trans.Identifier + ", product identifier: " + trans.ProductIdentifier 
						                                + ", manual coins: " + currentPurchase.m_Coins + ", (and/or) manual price: " + currentPurchase.m_Price);
					}

					CDralaviaDebug.Log("TextId: " + currentPurchase.m_TextLocaId 
					              + " Coins: " + currentPurchase.m_Coins 
					              + " Price: " + currentPurchase.m_Price);
				}

                CGameManager.Instance.PremiumCoins += currentPurchase.m_Coins;
				CDralaviaDebug.Log("purchase case: add coins -> " + currentPurchase.m_Coins);

				// The transaction id is stored through SetCurrentPurchase before the product is
				// consumed. If the flow stops after this point, PurchaseFinished later sees the id
				// and only consumes, instead of crediting a second time.
				currentPurchase.m_TransactionId = trans.Identifier;
				currentPurchase.m_Base64EncodedTransactionReceipt = string.Empty;
				CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(currentPurchase);
				CDralaviaDebug.Log("purchase case: edit current purchaseObj; add transaction Id ");
				
                // Uses OR so that other pending dirty flags stay set.
                CCCMemoryDB.Dirty |= DirtyFlags.MF_DB_PLAYER_INFO;

				CCCMenuPlayerInfoLogic playerInfoLogic = CLogicManager.Instance.GetLogic<CCCMenuPlayerInfoLogic>();
				if (playerInfoLogic != null)
				{
					playerInfoLogic.refreshUI();
				}
				if (CCCKPIManager.Instance != null)
				{
					CCCKPIManager.Instance.AddPurchase(player,
					                                    currentPurchase.m_Price,
					                                    currentPurchase.m_Coins,
					                                    trans.ProductIdentifier,
					                                    trans.Identifier,
					                                    currentPurchase.m_Base64EncodedTransactionReceipt);
				}

                // The package's localized name, looked up by m_TextLocaId, is passed as the
                // argument for the body text.
                CCCPopupRequester.ShowInfo("PURCHASE_SUCCEEDED", 
                                            CDralaviaLocaManager.GetInstance().Get(77), 
                                            CDralaviaLocaManager.GetInstance().Get(1000933, CDralaviaLocaManager.GetInstance().Get(currentPurchase.m_TextLocaId)));

                CPaymentManager.Instance.ConsumeProduct(trans.ProductIdentifier);
				CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(null);
				CDralaviaDebug.Log("purchase case: delete purchaseObj");

				CDralaviaDebug.Log("PurchaseFinished: succeeded");
            }
            else
            {
				// With no local player nothing is credited, consumed or cleared; only Error 0x101
				// is reported.
				CDralaviaDebug.Log("PurchaseFinished: player is null");

				if (CCCKPIManager.Instance != null)
				{
					CCCKPIManager.Instance.AddError(	CGameManager.Instance.LocalPlayer
					                                , CCCAppInfo.BundleIdentifier
					                                , CCCAppInfo.BuildNumber
					                                , CCCAppInfo.Version
					                                , "Error Code 0x101: " + "transaction id: " + trans.Identifier + ", product identifier: " + trans.ProductIdentifier);
				}

            }
        }
    }
    
    /// <summary>
    /// Restore results are only logged.
    /// </summary>
    protected override void RestoreFinished(bool successful, string message)
    {
        if(successful)
        {
			CDralaviaDebug.Log("RestoreFinished: successful");
        }
        else
        {
			CDralaviaDebug.Log("RestoreFinished: failed");
        }
    }

    /// <summary>
    /// Maps a position to a text id by matching CProduct.Id among the static products. It returns 0
    /// and logs an error when nothing matches, including when the static list is null.
    /// </summary>
    protected int GetPackageTextId(int index)
    {
        CDralaviaDebug.Log("get inofficial package text id");

		List<CProduct> staticProducts = CCCLoginManager.Instance.GetStaticProducts();

		if (staticProducts != null)
		{
			foreach (CProduct product in staticProducts)
			{
				if (product.Id == index)
				{
					return product.TextLocaId;
				}
			}
		}

		CDralaviaDebug.LogError("text index not exists: " + index);
        return 0;
    }

	/// <summary>
	/// Finds coins, price and text id for a store product id by scanning all offers, and the first
	/// match wins. If the offer's default has the id, the default's values are used. If the offer
	/// itself has the id and has a default, the offer's own values are used with the default's
	/// position. If the offer has the id and no default, its own values and position are used. The
	/// text id is that position in GetDefaultOffers plus one, so the cheapest offer gives 1. An
	/// offer missing from that list gives IndexOf -1, so 0 is looked up.
	/// </summary>
	protected bool GetPackageStaticInfo(string pid, out int TextId, out int PremiumCoins, out float Price)
	{
		CDralaviaDebug.Log("get inofficial package premium coins");

		List<CCCIxtaNoOffer> dbPkgs = CCCIxtaNoPaymentManager.Instance.GetAllOffers();
		List<CCCIxtaNoOffer> staticPkgs = GetDefaultOffers();

		if (dbPkgs != null)
		{
			foreach (CCCIxtaNoOffer package in dbPkgs)
			{
				if (package.m_DefaultOffer != null &&
				    package.m_DefaultOffer.m_ProductIdentifier == pid)
				{
					PremiumCoins = package.m_DefaultOffer.m_PremiumValue;
					Price = package.m_DefaultOffer.m_Price;
					TextId = GetPackageTextId(staticPkgs.IndexOf(package.m_DefaultOffer) + 1);
					CDralaviaDebug.Log(pid + "; " + TextId + "; " + PremiumCoins);
					return true;
				}					
				else if (package.m_DefaultOffer != null &&
						 package.m_ProductIdentifier == pid)
				{
					PremiumCoins = package.m_PremiumValue;
					Price = package.m_Price;
					TextId = GetPackageTextId(staticPkgs.IndexOf(package.m_DefaultOffer) + 1);
					CDralaviaDebug.Log(pid + "; " + TextId + "; " + PremiumCoins);
					return true;
				}	
				else if(package.m_ProductIdentifier == pid)
				{
					PremiumCoins = package.m_PremiumValue;
					Price = package.m_Price;
					TextId = GetPackageTextId(staticPkgs.IndexOf(package) + 1);
					CDralaviaDebug.Log(pid + "; " + TextId + "; " + PremiumCoins);
					return true;
				}
			}
		}

		PremiumCoins = 0;
		TextId = 0;
		Price = 0;
		return false;
	}

	/// <summary>
	/// Builds a list of base offers from the current offers. Each offer contributes its default
	/// offer if it has one, otherwise itself, and entries already present per Contains are skipped.
	/// The list is sorted ascending by premium value, so a list position corresponds to a price
	/// tier for GetPackageTextId.
	/// </summary>
	private List<CCCIxtaNoOffer> GetDefaultOffers()
	{
		List<CCCIxtaNoOffer> currentOffers = CCCIxtaNoPaymentManager.Instance.GetCurrentOffers(false);

		List<CCCIxtaNoOffer> packages = new List<CCCIxtaNoOffer>();
		if (currentOffers != null)
		{
			foreach (CCCIxtaNoOffer package in currentOffers)
			{
				if (package.m_DefaultOffer != null)
				{
					if (!packages.Contains(package.m_DefaultOffer))
						packages.Add(package.m_DefaultOffer);
				}
				else if (!packages.Contains(package))
				{
					packages.Add(package);
				}
			}
		}

		CDralaviaDebug.Log("GetDefaultOffers: count " + packages.Count);

		if (CCCPaymentHandler.s_cmpSortOffersFuncCache == null)
		{
			CCCPaymentHandler.s_cmpSortOffersFuncCache = SortOffersFunc;
		}
		packages.Sort(CCCPaymentHandler.s_cmpSortOffersFuncCache);

		if (packages.Count > 0)
		{
			CDralaviaDebug.Log("first list object: " + packages[0].m_ProductIdentifier);
		}
		return packages;
	}
    #endregion

    /// <summary>
    /// IxtaNo purchase callback
    /// </summary>
    /// <param name="msg">plugin message.</param>
    public void PluginMessageHandler(CPluginMessage msg)
    {
		if (msg != null)
		{
			if (msg.m_PluginId == 101)
			{
				// Only plugin 101 messages of type -10 are handled. A message with that pair that
				// is not a CCCPMPurchaseValidationReply throws InvalidCastException at the cast.
				if (msg.m_Type == -10)
				{
					CDralaviaDebug.Log("CCCPMPurchaseValidationReply");
					CCCPMPurchaseValidationReply reply = (CCCPMPurchaseValidationReply)msg;

					EvaluatePurchaseValidation(reply);
				}
			}
		}
    }

}
