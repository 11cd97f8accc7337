/// <summary>
/// Holds one hero's current state, start and present seats, patron, and eating-animation flag.
/// </summary>
public class HeroData
{
	public enum State
	{
		HYBERNATED,
		SITTING,
		WALKING,
		CUTTING,
		STANDING,
		FAILED,
		WON,
		HIT_BY_BEAM
	}
	
	public State state;
	public Seat startSeat;
	public Seat seat;
	public Patron patron;
	public bool eatingAnimTriggered;
}
