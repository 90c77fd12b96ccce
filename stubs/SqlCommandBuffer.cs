// Stand-in for the maker's SqlCommandBuffer: keeps copies of commands and runs them in batches.
using System.Collections;
using System.Data;

namespace BelbeNix.Data
{
	/// <summary>
	/// Buffers commands on one connection. Each command is copied with its parameter values at
	/// the time of Execute, so the caller may reuse it for the next row.
	/// </summary>
	public class SqlCommandBuffer
	{
		private const int BatchSize = 100;
		private IDbConnection _connection;
		private ArrayList _commands = new ArrayList();

		public SqlCommandBuffer(IDbConnection connection)
		{
			_connection = connection;
		}

		/// <summary>
		/// Keeps a copy of the command, and runs the kept ones once a batch is full.
		/// </summary>
		public void Execute(IDbCommand cmd)
		{
			IDbCommand copy = _connection.CreateCommand();
			copy.CommandText = cmd.CommandText;
			copy.Transaction = cmd.Transaction;
			foreach (IDbDataParameter param in cmd.Parameters)
			{
				IDbDataParameter paramCopy = copy.CreateParameter();
				paramCopy.ParameterName = param.ParameterName;
				paramCopy.DbType = param.DbType;
				paramCopy.Value = param.Value;
				copy.Parameters.Add(paramCopy);
			}
			_commands.Add(copy);
			if (_commands.Count >= BatchSize)
			{
				Flush();
			}
		}

		/// <summary>
		/// Runs the kept commands.
		/// </summary>
		public void Flush()
		{
			try
			{
				foreach (IDbCommand cmd in _commands)
				{
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				Clear();
			}
		}

		/// <summary>
		/// Drops the kept commands without running them.
		/// </summary>
		public void Clear()
		{
			foreach (IDbCommand cmd in _commands)
			{
				cmd.Dispose();
			}
			_commands.Clear();
		}
	}
}
