/*
 * Describes the security types table to BullStoreTableUpdater, which fills Security_Types from
 * SecurityTypes.csv.
 */
namespace BelbeNix.DataManager
{
	/// <summary>
	/// The types of security, e.g. ordinary shares or options.
	/// </summary>
	public class SecurityTypes : ITable
	{
		public string SqlTableName
		{
			get { return "Security_Types"; }
		}

		public string ServerTableName
		{
			get { return "SecurityTypes"; }
		}

		public int SchemaVersion
		{
			get { return 1; }
		}

		public string NiceTableName
		{
			get { return "Security Types"; }
		}

		/// <summary>
		/// A rebuild runs this after dropping the table, in the same transaction that records
		/// SchemaVersion in Table_Versions.
		/// </summary>
		public string CreateTableSQL
		{
			get { return "CREATE TABLE [Security_Types] ([Security_Type] VARCHAR(8) NOT NULL PRIMARY KEY, [Name] VARCHAR(64))"; }
		}

		public string[] PrimaryKey
		{
			get { return new string[] {"Security_Type"}; }
		}
	}
}
