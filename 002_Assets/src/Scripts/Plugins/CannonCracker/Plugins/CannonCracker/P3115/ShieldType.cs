namespace PRGP3115
{
	public enum ShieldType
	{
		GlobalDefense,
		GlobalOffense
	}
}
