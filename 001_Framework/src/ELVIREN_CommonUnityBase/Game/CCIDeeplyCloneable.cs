/// Interface for classes that provide deep cloning.
public interface CCIDeeplyCloneable<T>
{
	/// Deep clones this instance,
	T DeepClone();
}
