namespace BelbeNix.DataManager
{
	/// <summary>
	/// Links a symbol to the symbol it had before, so its history can be chained.
	/// </summary>
	public class DataChains : ITable
	{
		public string SqlTableName
		{
			get { return "Data_Chains"; }
		}

		public string ServerTableName
		{
			get { return "DataChains"; }
		}

		public int SchemaVersion
		{
			get { return 1; }
		}

		public string NiceTableName
		{
			get { return "Data Chains"; }
		}

		public string CreateTableSQL
		{
			get { return "CREATE TABLE [Data_Chains] ([Symbol] VARCHAR(16) NOT NULL, [Previous_Symbol] VARCHAR(16) NOT NULL, PRIMARY KEY ([Symbol],[Previous_Symbol]))"; }
		}

		public string[] PrimaryKey
		{
			get { return new string[] {"Symbol", "Previous_Symbol"}; }
		}
	}
}
