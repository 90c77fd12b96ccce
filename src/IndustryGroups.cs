/*
 * Describes the industry groups table to BullStoreTableUpdater, which fills Industry_Groups from
 * IndustryGroups.csv.
 */
namespace BelbeNix.DataManager
{
	/// <summary>
	/// The industry groups that securities belong to.
	/// </summary>
	public class IndustryGroups : ITable
	{
		public string SqlTableName
		{
			get { return "Industry_Groups"; }
		}

		public string ServerTableName
		{
			get { return "IndustryGroups"; }
		}

		public int SchemaVersion
		{
			get { return 1; }
		}

		public string NiceTableName
		{
			get { return "Industry Groups"; }
		}

		public string CreateTableSQL
		{
			get { return "CREATE TABLE [Industry_Groups] ([Industry_Group] VARCHAR(8) NOT NULL PRIMARY KEY, [Name] VARCHAR(64))"; }
		}

		public string[] PrimaryKey
		{
			get { return new string[] {"Industry_Group"}; }
		}
	}
}
