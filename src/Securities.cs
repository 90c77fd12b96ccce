/*
 * Describes the securities table to BullStoreTableUpdater, which fills Securities from
 * Securities.csv and replaces stored rows by Symbol.
 */
namespace BelbeNix.DataManager
{
	/// <summary>
	/// The securities listed on the market.
	/// </summary>
	public class Securities : ITable
	{
		public string SqlTableName
		{
			get { return "Securities"; }
		}

		public string ServerTableName
		{
			get { return "Securities"; }
		}

		public int SchemaVersion
		{
			get { return 1; }
		}

		public string NiceTableName
		{
			get { return "Securities"; }
		}

		/// <summary>
		/// The updater inserts the server file's own columns by name, so each of them must exist
		/// here.
		/// </summary>
		public string CreateTableSQL
		{
			get { return "CREATE TABLE [Securities] ([Symbol] VARCHAR(16) NOT NULL PRIMARY KEY, [Name] VARCHAR(64), [Security_Type] VARCHAR(8), [Industry_Group] VARCHAR(8))"; }
		}

		public string[] PrimaryKey
		{
			get { return new string[] {"Symbol"}; }
		}
	}
}
