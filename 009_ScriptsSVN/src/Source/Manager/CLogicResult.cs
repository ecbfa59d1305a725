/// <summary>
/// What a logic hands to its parent when it is removed (OnRemove -> parent's OnChildLogicRemoved).
/// </summary>
public class CLogicResult
{
}
