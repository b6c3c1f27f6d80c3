namespace nsFxDataBaseManager
{
	/// <summary>
	/// Settings of the database manager; the users' base is the XML file beside the configuration.
	/// </summary>
	public class DBSettings
	{
		public DBSettings() {}
	}
}
