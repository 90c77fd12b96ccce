// Stand-ins for the maker's SQL Server backup and restore (BelbeNix.Utils.Database): the
// database's data and log files are copied, and a restore attaches the copies where they land.
using System;
using System.IO;
using System.Threading;
using BelbeNix.BullSignal;

namespace BelbeNix.Utils.Database
{
	/// <summary>
	/// Copies files on a worker thread. Progress (0..10000, -1 after a cancel or a failure) is
	/// raised through the SynchronizationContext of the thread that started the copy.
	/// </summary>
	public abstract class FileCopyManager
	{
		private const int MaxProgress = 10000;
		private SynchronizationContext _context;
		private volatile bool _cancelled;
		private volatile bool _running;

		public bool IsRunning
		{
			get { return _running; }
		}

		protected abstract void OnProgress(long percentCompleted);

		/// <summary>
		/// Called on the worker thread once every file is copied.
		/// </summary>
		protected virtual void OnCopied()
		{
		}

		protected void Cancel()
		{
			_cancelled = true;
		}

		/// <summary>
		/// Copies each source to its target; a source that does not exist gives an empty file, and
		/// a source that is its own target stays as it is.
		/// </summary>
		protected void StartCopy(string[] sources, string[] targets)
		{
			_context = SynchronizationContext.Current ?? new SynchronizationContext();
			_cancelled = false;
			_running = true;
			new Thread(delegate() { Copy(sources, targets); }).Start();
		}

		private void Copy(string[] sources, string[] targets)
		{
			long result = -1;
			try
			{
				long total = 0, done = 0;
				foreach (string source in sources)
				{
					total += File.Exists(source) ? new FileInfo(source).Length : 0;
				}
				byte[] buffer = new byte[65536];
				for (int i = 0; i < sources.Length && !_cancelled; i++)
				{
					if (Path.GetFullPath(sources[i]) == Path.GetFullPath(targets[i]))
					{
						continue;
					}
					using (Stream output = File.Create(targets[i]))
					{
						if (!File.Exists(sources[i]))
						{
							continue;
						}
						using (Stream input = File.OpenRead(sources[i]))
						{
							int count;
							while (!_cancelled && (count = input.Read(buffer, 0, buffer.Length)) > 0)
							{
								output.Write(buffer, 0, count);
								done += count;
								Post(done * (MaxProgress - 1) / total);
							}
						}
					}
				}
				if (!_cancelled)
				{
					OnCopied();
					result = MaxProgress;
				}
			}
			catch (Exception)
			{
				// A copy that fails ends as a cancelled one does, with -1.
			}
			finally
			{
				_running = false;
				Post(result);
			}
		}

		private void Post(long percentCompleted)
		{
			_context.Post(delegate { OnProgress(percentCompleted); }, null);
		}
	}

	/// <summary>
	/// Backs a database up by copying its data and log files into a folder.
	/// </summary>
	public class BackupManager : FileCopyManager
	{
		public delegate void BackupProgress(long percentCompleted);
		public event BackupProgress BackupProgressEvent;

		public void Backup(string server, string database, string folder)
		{
			string dataFile = BullStore.DataFile(BullStore.DataFolder, database);
			if (!File.Exists(dataFile))
			{
				throw new FileNotFoundException("The database file is missing: " + dataFile);
			}
			if (!Directory.Exists(folder))
			{
				throw new DirectoryNotFoundException("The backup folder is missing: " + folder);
			}
			StartCopy(new string[] {dataFile, Path.ChangeExtension(dataFile, ".ldf")},
				new string[] {BullStore.DataFile(folder, database), Path.Combine(folder, database + ".ldf")});
		}

		public void CancelBackup()
		{
			Cancel();
		}

		protected override void OnProgress(long percentCompleted)
		{
			if (BackupProgressEvent != null)
			{
				BackupProgressEvent(percentCompleted);
			}
		}
	}

	/// <summary>
	/// Restores a database by copying a data and a log file into a folder, then attaching the
	/// database there.
	/// </summary>
	public class RestoreManager : FileCopyManager
	{
		public delegate void RestoreProgress(long percentCompleted);
		public event RestoreProgress RestoreProgressEvent;
		private string _folder;

		public void Restore(string server, string database, string dataFile, string logFile, string folder)
		{
			foreach (string file in new string[] {dataFile, logFile})
			{
				if (!File.Exists(file))
				{
					throw new FileNotFoundException("The file is missing: " + file);
				}
			}
			Directory.CreateDirectory(folder);
			_folder = folder;
			StartCopy(new string[] {dataFile, logFile},
				new string[] {BullStore.DataFile(folder, database), Path.Combine(folder, database + ".ldf")});
		}

		public void CancelRestore()
		{
			Cancel();
		}

		protected override void OnCopied()
		{
			BullStore.DataFolder = _folder;
		}

		protected override void OnProgress(long percentCompleted)
		{
			if (RestoreProgressEvent != null)
			{
				RestoreProgressEvent(percentCompleted);
			}
		}
	}
}
