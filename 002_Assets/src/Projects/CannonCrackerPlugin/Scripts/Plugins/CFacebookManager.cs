/// <summary>
/// Abstract manager base; each subclass must implement Init for its setup.
/// </summary>
public abstract class CFacebookManager : CDralaviaManagerBase
{
	public abstract void Init();
}
