/*
 * Abstract receiver of store results that a game subclass implements. InitPayment adds the payment
 * manager to the master manager when it is absent and hands this handler to it. The manager then
 * calls OnPurchaseReady and PurchaseFinished. EndPayment removes the manager and clears the static
 * instance only when it points to this handler.
 */
using System.Collections.Generic;

public abstract class CPaymentHandler
{
	/// <summary>
	/// Protected so subclasses can assign it; this class only reads and clears it.
	/// </summary>
	protected static CPaymentHandler s_Instance;

	public static CPaymentHandler Instance
	{
		get { return s_Instance; }
	}

	public void InitPayment(string[] _ProductIds, string _PublicKey)
	{
		if (CPaymentManager.Instance == null)
		{
			CDralaviaMasterManager.Instance.AddManager<CPaymentManager>(CPaymentManager.ManagerName);
		}
		CPaymentManager.Instance.Init(this, _ProductIds, _PublicKey);
	}

	public virtual void EndPayment()
	{
		if (CPaymentManager.Instance != null)
		{
			CDralaviaMasterManager.Instance.RemoveManager(CPaymentManager.ManagerName);
		}
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	internal void OnPurchaseReady(List<CPaymentProduct> _Products)
	{
		PurchaseReady(_Products);
	}

	protected abstract void PurchaseReady(List<CPaymentProduct> _Products);

	public abstract void PurchaseFinished(CPaymentManager.EPurchaseResult _Result, CPaymentTransaction _Transaction, string _Message, bool _IsRetry);

	protected virtual void RestoreFinished(bool _Successful, string _Message)
	{
	}
}
