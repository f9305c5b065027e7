/// <summary>
/// Ticket dates that replace the default ones for one language.
/// </summary>
[System.Serializable]
public class TicketDatesRegionOverride
{
	public LocManager.Languages language;
	public TicketDates dates;
}
