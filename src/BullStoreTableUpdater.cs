using System;
using System.Data;

using BelbeNix.Data;
using BelbeNix.BullSignal;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Download an additional table from the server and store it in the database
	/// </summary>
	public class BullStoreTableUpdater : IUpdateTask
	{
		private ITable _table;
		private bool _rebuild;
		private string _statusText="Not started";
		private int _percentComplete=0;
		private string _report;
		private bool _cancelled=false;

		public event EventHandler UpdateComplete;
		public event EventHandler StatusChanged;
		public event ExceptionEventHandler ExceptionThrown;

		/// <summary>
		/// rebuild drops and recreates the table even when its schema version is current.
		/// </summary>
		public BullStoreTableUpdater(ITable table, bool rebuild)
		{
			_table = table;
			_rebuild = rebuild;
		}

		/// <summary>
		/// Current status of task.
		/// </summary>
		public string StatusText
		{
			get { return _statusText; }
		}

		/// <summary>
		/// Percentage (0-100) through the task.
		/// </summary>
		public int PercentComplete
		{
			get { return _percentComplete; }
		}

		/// <summary>
		/// Report on activity of task.
		/// </summary>
		public string Report
		{
			get { return _report; }
		}

		public void StartUpdate()
		{
			_report = "";
			_cancelled = false;
			_statusText = string.Format("Loading '{0}' Data...", _table.NiceTableName);
			SetThisPerc(0);

			SqlCommandBuffer buffer = null;
			IDbTransaction tran = null;
			IDbConnection conn = BullStore.CreateConnection();
			try {
				DataTable rows = RemotingTableRequest.GetTable(_table.ServerTableName);
				_statusText = string.Format("Updating Database for '{0}'...", _table.NiceTableName);
				SetThisPerc(30);
				conn.Open();
				// The table, its version row and its rows commit together, so a failure or a
				// cancel leaves the table exactly as it was.
				tran = conn.BeginTransaction();
				if (_rebuild || SchemaVersion(conn, tran) != _table.SchemaVersion) {
					CreateTable(conn, tran);
				}
				buffer = new SqlCommandBuffer( conn );

				// Each row replaces the stored row with the same primary key.
				IDbCommand cmd = conn.CreateCommand();
				string[] keys = new string[_table.PrimaryKey.Length];
				for (int i=0; i<keys.Length; i++) {
					keys[i] = string.Format("[{0}]=@{0}", _table.PrimaryKey[i]);
				}
				string[] columns = new string[rows.Columns.Count];
				string[] values = new string[columns.Length];
				for (int i=0; i<columns.Length; i++) {
					columns[i] = "[" + rows.Columns[i].ColumnName + "]";
					values[i] = "@" + rows.Columns[i].ColumnName;
					AddParam( cmd, values[i] );
				}
				cmd.CommandText = string.Format("DELETE FROM [{0}] WHERE {1}; INSERT INTO [{0}] ({2}) VALUES ({3}); ",
					_table.SqlTableName, string.Join(" AND ", keys), string.Join(",", columns), string.Join(",", values));
				cmd.Transaction = tran;

				int count = 0;
				foreach (DataRow row in rows.Rows) {
					if (_cancelled) {
						throw new UserInterruptException();
					}
					for (int i=0; i<values.Length; i++) {
						((IDbDataParameter)cmd.Parameters[values[i]]).Value = row[i];
					}
					buffer.Execute( cmd );
					count++;
					if ((count%100)==0) {
						SetThisPerc(30 + (count*70)/rows.Rows.Count );
					}
				}
				buffer.Flush();
				tran.Commit();
				_report = string.Format("Downloaded {0} ({1} rows) OK.\r\n", _table.NiceTableName, count);
			} catch (UserInterruptException) {
				// A cancel is not reported as an error.
				if (buffer != null) {
					buffer.Clear();
				}
				if (tran != null) {
					tran.Rollback();
				}
				return;
			} catch (Exception excep) {
				if (buffer != null) {
					buffer.Clear();
				}
				if (tran != null) {
					tran.Rollback();
				}
				ExceptionEventArgs eArgs = new ExceptionEventArgs(excep);
				if (ExceptionThrown!=null) {
					ExceptionThrown(this,eArgs);
				}
				return;
			} finally {
				conn.Close();
			}
			SetThisPerc(100);
			OnUpdateComplete( EventArgs.Empty );
		}

		public void CancelUpdate()
		{
			_cancelled=true;
		}

		/// <summary>
		/// The stored schema version of the table, or -1 when it has no row in Table_Versions.
		/// </summary>
		private int SchemaVersion(IDbConnection conn, IDbTransaction tran)
		{
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandText = "SELECT Schema_Version FROM Table_Versions WHERE Table_Name=@name";
			cmd.Transaction = tran;
			AddParam( cmd, "@name" ).Value = _table.SqlTableName;
			object version = cmd.ExecuteScalar();
			return version == null || version is DBNull ? -1 : Convert.ToInt32(version);
		}

		/// <summary>
		/// Drops the table, creates it anew and records its schema version.
		/// </summary>
		private void CreateTable(IDbConnection conn, IDbTransaction tran)
		{
			IDbCommand cmd = conn.CreateCommand();
			cmd.Transaction = tran;
			cmd.CommandText = string.Format("DROP TABLE IF EXISTS [{0}]", _table.SqlTableName);
			cmd.ExecuteNonQuery();
			cmd.CommandText = _table.CreateTableSQL;
			cmd.ExecuteNonQuery();
			cmd.CommandText = "DELETE FROM Table_Versions WHERE Table_Name=@name; "
				+ "INSERT INTO Table_Versions (Table_Name,Schema_Version) VALUES (@name,@version); ";
			AddParam( cmd, "@name" ).Value = _table.SqlTableName;
			AddParam( cmd, "@version" ).Value = _table.SchemaVersion;
			cmd.ExecuteNonQuery();
		}

		private void SetThisPerc(int perc)
		{
			_percentComplete = perc;
			OnStatusChanged( EventArgs.Empty );
		}

		private IDbDataParameter AddParam(IDbCommand cmd, string paramName)
		{
			IDbDataParameter param=cmd.CreateParameter();
			param.ParameterName=paramName;
			cmd.Parameters.Add( param );
			return param;
		}

		protected void OnStatusChanged(EventArgs e) {
			if ( StatusChanged != null ) {
				StatusChanged( this, e );
			}
		}

		protected void OnUpdateComplete(EventArgs e ) {
			if ( UpdateComplete != null ) {
				UpdateComplete( this, e );
			}
		}
	}
}
