/*
 * Holds one purchase and writes it to a stream or reads it back as six fields in a fixed order,
 * which both methods must keep.
 */
using System;
using System.IO;

internal class CCCPurchase
{
	public int			m_Coins;
	public string		m_ProductId;
	public string		m_TransactionId;
	public float		m_Price;
	public int			m_TextLocaId;
	public string		m_Base64EncodedTransactionReceipt;

	internal void Serialize(Stream _Stream)
	{
		CUtils.WriteToStream(_Stream, m_Coins);
		CUtils.WriteToStream(_Stream, m_ProductId);
		CUtils.WriteToStream(_Stream, m_TransactionId);
		CUtils.WriteToStream(_Stream, m_Price);
		CUtils.WriteToStream(_Stream, m_TextLocaId);
		CUtils.WriteToStream(_Stream, m_Base64EncodedTransactionReceipt);
	}

	internal void DeSerialize(Stream _Stream)
	{
		m_Coins = CUtils.ReadFromStreamInt(_Stream);
		m_ProductId = CUtils.ReadFromStreamString(_Stream);
		m_TransactionId = CUtils.ReadFromStreamString(_Stream);
		m_Price = CUtils.ReadFromStreamFloat(_Stream);
		m_TextLocaId = CUtils.ReadFromStreamInt(_Stream);

		// If reading the receipt fails, it becomes an empty string and the error is logged, so the
		// first five fields are kept.
		try
		{
			m_Base64EncodedTransactionReceipt = CUtils.ReadFromStreamString(_Stream);
		}
		catch (Exception e)
		{
			m_Base64EncodedTransactionReceipt = string.Empty;
			CDralaviaDebug.LogError(e);
		}
	}
}
