/// Interface for setting and receiving values.
public interface CCIValuesSetGet
{
	/// Sets the value.
	void SetValue(string _Key, string _Value);

	/// Gets the value.
	string GetValue(string _Key);
}
