using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using BelbeNix.BullSignal;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Manages multiple tasks, and is itself a task.
	/// </summary>
	public class MultiTaskUpdater : IUpdateTask
	{
		private ArrayList _tasks;
		private int _nextIndex;
		private Task _currentTask;
		private IUpdateTask _currentUpdater;
		private int _totalWeight;
		private int _percent;
		private string _report;

		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event ExceptionEventHandler ExceptionThrown;

		/// <summary>
		/// Put DataUpdater first so we won't waste time on the
		/// other tasks if it fails.
		/// </summary>
		public MultiTaskUpdater (DataUpdater dataUpdater, bool additionalTables, bool rebuildTables)
		{
			_tasks= new ArrayList();
			// Weights are relative. With the extra tables the total is 140, so the data task spans
			// 0..71% of the bar.
			AddTask(dataUpdater, 100);
			if (additionalTables)
			{
				AddTask(new BullStoreTableUpdater(new Securities(), rebuildTables), 15);
				AddTask(new BullStoreTableUpdater(new IndexComposition(), rebuildTables), 10);
				AddTask(new BullStoreTableUpdater(new IndustryGroups(), rebuildTables), 10);
				AddTask(new BullStoreTableUpdater(new SecurityTypes(), rebuildTables), 5);
			}
		}

		/// <summary>
		/// Checks to see if the schema needs to be updated.
		/// </summary>
		/// <returns></returns>
		public static bool SchemaNeedsUpdating()
		{
			// Returns true if a listed table has a different version, has no row in
			// Table_Versions, or if any error occurs. Rows for unlisted tables are ignored.
			try
			{
				ITable[] tables = {new Securities(), new IndexComposition(), 
					new IndustryGroups(), 
					new SecurityTypes(), new DataChains()};
				using (IDbConnection conn = BullStore.CreateConnection())
				using (IDbCommand cmd = conn.CreateCommand())
				{
					conn.Open();
					cmd.CommandText = "SELECT Table_Name,Schema_Version FROM Table_Versions";
					IDataReader reader = cmd.ExecuteReader();
					int rows = 0;
					while (reader.Read())
					{
						string tableName = reader.GetString(0);
						int version = reader.GetInt32(1);
						foreach(ITable table in tables)
						{
							if (table.SqlTableName == tableName)
							{
								if (table.SchemaVersion != version)
								{
									return true;
								}
								rows++;
							}
						}
					}
					// rows counts matched tables. Fewer matches than tables means at least one
					// table has no version row.
					if (rows < tables.Length)
					{
						return true;
					}
				}
			}
			catch
			{
				return true;
			}
			return false;
		}

		public void StartUpdate ()
		{
			// Calculate the total weight.
			_totalWeight = 0;
			// CumulativeWeight is the sum of the earlier tasks' weights. For weights
			// 100,15,10,10,5 this gives 0,100,115,125,135, with a total of 140.
			foreach (Task task in _tasks)
			{
				task.CumulativeWeight = _totalWeight;
				_totalWeight += task.Weight;
			}
			// Initialize status.
			_percent = 0;
			OnStatusChanged(EventArgs.Empty);
			_report = "";
			// Start first task.
			_nextIndex = 0;
			ProcessNextTask();
		}

		public void CancelUpdate ()
		{
			if (_currentUpdater != null)
			{
				_currentUpdater.CancelUpdate();
			}
			// This is appended even when no task is running.
			_report += "Update cancelled\r\n";
		}

		public int PercentComplete
		{
			get
			{
				return _percent;
			}
		}

		public string StatusText
		{
			get
			{
				if (_currentUpdater == null)
				{
					return "";
				}
				return _currentUpdater.StatusText;
			}
		}

		public String Report
		{
			get
			{
				return _report;
			}
		}

		public void AddTask (IUpdateTask updateTask, int weight)
		{
			Task newTask = new Task();
			newTask.Weight = weight;
			newTask.UpdateTask = updateTask;
			_tasks.Add(newTask);
		}

		/// <summary>
		/// Skip the current task, stop it, fire events, and move on to the
		/// next task. Useful if a failure occurred somewhere and we want to move
		/// on anyway.
		/// </summary>
		public void SkipCurrentTask ()
		{
			// Call this only while a task is running. _currentUpdater is null before the first
			// start and after the last task.
			_currentUpdater.CancelUpdate();
			_report += "Task skipped\r\n";
			ProcessNextTask();
		}

		/// <summary>
		/// Execute the next task.
		/// </summary>
		private void ProcessNextTask ()
		{
			try
			{
				if (_currentUpdater != null)
				{
					// The previous task is unhooked so its late events can't drive progress once
					// it is replaced.
					_currentUpdater.StatusChanged -= new EventHandler(CurrentTask_StatusChanged);
					_currentUpdater.UpdateComplete -= new EventHandler(CurrentTask_UpdateComplete);
					_currentUpdater.ExceptionThrown -= new ExceptionEventHandler(CurrentTask_ExceptionThrown);
				}
				if (_nextIndex == _tasks.Count)
				{
					// Done with all tasks.
					_currentUpdater = null;
					_percent = 100;
					OnStatusChanged(EventArgs.Empty);
					if (UpdateComplete != null)
					{
						UpdateComplete (this, EventArgs.Empty);
					}
				}
				else
				{
					// Start the next task.
					_currentTask = (Task)_tasks[_nextIndex];
					_currentUpdater = _currentTask.UpdateTask;
					_currentUpdater.StatusChanged += new EventHandler(CurrentTask_StatusChanged);
					_currentUpdater.UpdateComplete += new EventHandler(CurrentTask_UpdateComplete);
					_currentUpdater.ExceptionThrown += new ExceptionEventHandler(CurrentTask_ExceptionThrown);
					// The index advances before StartUpdate. If the task completes inside
					// StartUpdate, the next task starts before this call returns.
					_nextIndex++;
					// This is progress at the start of a task. For example, 115*100/140 = 82.
					_percent = _currentTask.CumulativeWeight*100/_totalWeight;
					OnStatusChanged(EventArgs.Empty);
					_currentUpdater.StartUpdate();
				}
			}
			catch (Exception e)
			{
				// A failure while starting a task is reported through ExceptionThrown instead of
				// propagating to StartUpdate's caller.
				OnExceptionThrown(e);
			}
		}

		/// <summary>
		/// Forwards StatusChanged from the sub task.
		/// </summary>
		private void CurrentTask_StatusChanged (Object sender, EventArgs e)
		{
			try {
				int curTaskPercent = _currentUpdater.PercentComplete;
				// For example, weight 15, cumulative 100, total 140 and a task at 40% gives
				// (600+10000)/140 = 75.
				_percent = (curTaskPercent*_currentTask.Weight + 
					100*_currentTask.CumulativeWeight)/_totalWeight;
				OnStatusChanged(EventArgs.Empty);
			}
			catch (Exception ex)
			{
				OnExceptionThrown(ex);
			}
		}

		/// <summary>
		/// Called after the current task is complete.
		/// </summary>
		private void CurrentTask_UpdateComplete (Object sender, EventArgs e)
		{
			try
			{
				// Each sub-report starts on its own line.
				if (! _report.EndsWith("\r\n"))
				{
					_report += "\r\n";
				}
				_report += _currentUpdater.Report;
				ProcessNextTask();
			}
			catch (Exception ex)
			{
				OnExceptionThrown(ex);
			}
		}

		/// <summary>
		/// Forwards exceptions from the task.
		/// </summary>
		private void CurrentTask_ExceptionThrown (Object sender, ExceptionEventArgs e)
		{
			// The same args object reaches the outer listener, so the Handled flag it sets is seen
			// here.
			if (ExceptionThrown != null)
			{
				ExceptionThrown (this, e);
			}
		}
		private void OnExceptionThrown (Exception e)
		{
			if (ExceptionThrown != null)
			{
				ExceptionThrown (this, new ExceptionEventArgs(e));
			}
		}
		private void OnStatusChanged (EventArgs e)
		{
			if (StatusChanged != null)
			{
				StatusChanged (this, e);
			}
		}

		/// <summary>
		/// A combination of an update task and a weight.
		/// </summary>
		public class Task
		{
			public IUpdateTask UpdateTask;
			public int Weight;
			internal int CumulativeWeight;
		}
	}
}
