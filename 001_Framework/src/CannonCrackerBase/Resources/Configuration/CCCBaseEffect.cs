///<summary>
/// Defines effect on the field.
///</summary>
public class CCCBaseEffect : CCIDeeplyCloneable<CCCBaseEffect>
{
	public int Id { get; set; }
	public int TextId { get; set; }
	public string GameObjectName { get; set; }

	public CCCBaseEffect()
	{
	}

	/*****************************************
	 * Cloning:
	 ****************************************/
	public CCCBaseEffect DeepClone()
	{
		// Builds a new object from the three values; the name string is shared, but strings are
		// immutable, so neither copy can alter it through the other.
		return new CCCBaseEffect()
		{
			Id = this.Id,
			TextId = this.TextId,
			GameObjectName = this.GameObjectName,
		};
	}

	/*****************************************
	 * Comparing:
	 ****************************************/
	public override int GetHashCode()
	{
		return Id;
	}

	public override bool Equals(object obj)
	{
		// Effects are equal whenever their Ids match, whatever TextId and GameObjectName hold;
		// GetHashCode returns the Id so that equal effects also hash alike.
		return obj is CCCBaseEffect && obj != null && ((CCCBaseEffect)obj).Id == this.Id;
	}

	public static bool operator ==(CCCBaseEffect left, CCCBaseEffect right)
	{
		// If either side is null, the result is true only when both are null, e.g. null == null is
		// true but effect == null is false; otherwise the Ids decide.
		if (!(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)))
			return left.Id == right.Id;
		else
			return object.ReferenceEquals(left, right);
	}

	public static bool operator !=(CCCBaseEffect left, CCCBaseEffect right)
	{
		if (!(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)))
			return !(left.Id == right.Id);
		else
			return !object.ReferenceEquals(left, right);
	}
}
