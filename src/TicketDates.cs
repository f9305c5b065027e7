/// <summary>
/// A pair of dates in 2017 (month and day) at which the tickets button text changes.
/// </summary>
[System.Serializable]
public class TicketDates
{
	public int month0;
	public int day0;
	public int month1;
	public int day1;
}
