// Stand-in for the maker's BullStore access: the local SQL Server database is replaced by a
// SQLite file, <folder>/BullStore.mdf, opened through Mono.Data.Sqlite.
using System;
using System.Data;
using System.IO;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Connections to the BullStore database in the folder where it is attached.
	/// </summary>
	public class BullStore
	{
		public const string DatabaseName = "BullStore";

		// Where the attached database's folder is kept.
		public const string RegistryPath = @"Software\CydeTo\BullStore";

		/// <summary>
		/// The folder the database is attached in: the registry value DataFolder, else the
		/// program's own folder.
		/// </summary>
		public static string DataFolder
		{
			get
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
				{
					string folder = (string)key.GetValue("DataFolder");
					return String.IsNullOrEmpty(folder) ? AppDomain.CurrentDomain.BaseDirectory : folder;
				}
			}
			set
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
				{
					key.SetValue("DataFolder", value);
				}
			}
		}

		/// <summary>
		/// The data file of a database in a folder.
		/// </summary>
		public static string DataFile(string folder, string database)
		{
			return Path.Combine(folder, database + ".mdf");
		}

		public static IDbConnection CreateConnection()
		{
			return CreateConnection(false);
		}

		/// <summary>
		/// An unopened connection to the attached database, pooled when asked. Opening fails when
		/// the database file is missing: no empty database is made.
		/// </summary>
		public static IDbConnection CreateConnection(bool pooling)
		{
			return new SqliteConnection("Data Source=" + DataFile(DataFolder, DatabaseName)
				+ ";FailIfMissing=True;Pooling=" + pooling);
		}

		public static bool DatabaseAvailable()
		{
			try
			{
				using (IDbConnection conn = CreateConnection())
				using (IDbCommand cmd = conn.CreateCommand())
				{
					conn.Open();
					cmd.CommandText = "SELECT COUNT(*) FROM Hist_Daily";
					cmd.ExecuteScalar();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
