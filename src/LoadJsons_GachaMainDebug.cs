/// <summary>
/// The gacha draw of the gacha viewer, which repeats draws to preview the results.
/// </summary>
public class LoadJsons_GachaMainDebug : LoadJsons_GachaMain
{
	/// <summary>
	/// What the viewer does after a warning: stop, add tickets, or sell and go on.
	/// </summary>
	public enum ErrorPatrn
	{
		exit,
		ticket,
		sell,
	}

	public static ErrorPatrn WariningProcess(DataStatus status)
	{
		switch (status)
		{
		case DataStatus.under_cost:
			return ErrorPatrn.ticket;
		case DataStatus.inventory_over:
		case DataStatus.equipment_over:
			return ErrorPatrn.sell;
		default:
			return ErrorPatrn.exit;
		}
	}
}
