/// <summary>
/// Plain holder tying a component to a 2D position and its object dimensions.
/// </summary>
public class ComponentPositionDefinition 
{
	public UnityEngine.Vector2				Position;
	public CCCComponent						Component;
	public ObjectDimensions					ObjectDimensions;
}
