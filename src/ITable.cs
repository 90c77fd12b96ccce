namespace BelbeNix.DataManager
{
	/// <summary>
	/// Represents a BullStore table or a BullFile file.
	/// </summary>
	public interface ITable
	{
		// SQL name, same for Microsoft SQL Server and the
		// CydeTo client software.
		string SqlTableName {get;}

		// Name to use when requesting data from the server.
		string ServerTableName {get;}

		// Schema version number for checking if the local
		// BullStore is up to date.
		int SchemaVersion {get;}

		// A nice name for the table, e.g. "Daily Prices".
		string NiceTableName {get;}

		// Get the CREATE TABLE statement for the SqlTableName.
		string CreateTableSQL {get;}

		// Primary key definition.
		string[] PrimaryKey {get;}
	}
}
