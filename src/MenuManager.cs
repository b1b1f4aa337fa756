/// <summary>
/// Remembers the HQ building selected last, so selecting another one can deselect it.
/// </summary>
public class MenuManager
{
	private static MenuManager instance = null;

	private Building currentBuilding = null;

	private MenuManager()
	{
	}

	public static MenuManager getInstance()
	{
		if( instance == null )
			instance = new MenuManager();
		return instance;
	}

	/// <summary>
	/// Null when nothing is selected. A building whose scene is gone compares equal to null, as
	/// destroyed objects do.
	/// </summary>
	public Building getCurrentBuilding()
	{
		return currentBuilding;
	}

	public void setCurrentBuilding( Building building )
	{
		currentBuilding = building;
	}
}
