/*
 * Contract for objects advanced by elapsed time, which expose a flight rotation and a flight
 * scale.
 */
namespace PRGP3115
{
	public interface IFlightObject
	{
		float FlightRotationAngle { get; }
		float FlightScale { get; }
		
		void UpdateFlight(float _elapsedTime);
	}
}
