/// <summary>
/// Currency codes numbered 1 to 13, plus VIRTUAL and REAL, with NONE as 0.
/// </summary>
public enum CCECurrencyType
{
	NONE = 0,
	AUD = 1,
	CAD = 2,
	CHF = 3,
	DKK = 4,
	EUR = 5,
	GBP = 6,
	HKD = 7,
	JPY = 8,
	KRW = 9,
	NOK = 10,
	NZD = 11,
	SGD = 12,
	USD = 13,
	VIRTUAL = 14,
	REAL = 15,
}
