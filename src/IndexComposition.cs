/*
 * Describes the index composition table to BullStoreTableUpdater, which downloads
 * IndexComposition.csv and stores its rows in Index_Composition.
 */
namespace BelbeNix.DataManager
{
	/// <summary>
	/// The securities that make up each index.
	/// </summary>
	public class IndexComposition : ITable
	{
		public string SqlTableName
		{
			get { return "Index_Composition"; }
		}

		public string ServerTableName
		{
			get { return "IndexComposition"; }
		}

		/// <summary>
		/// Raising this number makes the updater drop and recreate the table, because it then
		/// differs from the version stored in Table_Versions.
		/// </summary>
		public int SchemaVersion
		{
			get { return 1; }
		}

		public string NiceTableName
		{
			get { return "Index Composition"; }
		}

		public string CreateTableSQL
		{
			get { return "CREATE TABLE [Index_Composition] ([Index_Symbol] VARCHAR(16) NOT NULL, [Symbol] VARCHAR(16) NOT NULL, PRIMARY KEY ([Index_Symbol],[Symbol]))"; }
		}

		public string[] PrimaryKey
		{
			get { return new string[] {"Index_Symbol", "Symbol"}; }
		}
	}
}
