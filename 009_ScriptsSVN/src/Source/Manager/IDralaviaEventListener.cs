/// <summary>
/// Receives an event by its integer id, along with its source object and data.
/// </summary>
public interface IDralaviaEventListener
{
	void OnDralaviaEvent(object aSource, int aEventId, object aEventData);
}
