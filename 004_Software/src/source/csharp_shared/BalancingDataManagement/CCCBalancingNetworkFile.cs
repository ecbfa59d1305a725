/// <summary>
/// Descriptor of a balancing data file
/// </summary>
public class CCCBalancingNetworkFile
{
	public string Filename;
	public long Crc;
	public int Length;
	/// <summary>
	/// Filled only when a check reply is read; sending ignores it.
	/// </summary>
	public bool UpToDate;
	public byte[] Content;	// only for member files of reply
}
