// Stand-in for the maker's remote market data server: the server is a folder named by the
// environment variable DATA_SERVER_DIR, with a day file yyyyMMdd.csv per trading day (lines
// Symbol,Open,High,Low,Close,Volume,Value,Trades) and a <table>.csv per additional table.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// The server folder and its files.
	/// </summary>
	internal class DataServer
	{
		public static string Folder
		{
			get { return Environment.GetEnvironmentVariable("DATA_SERVER_DIR") ?? ""; }
		}

		public static bool IsUp
		{
			get { return Folder != "" && Directory.Exists(Folder); }
		}

		/// <summary>
		/// The path of a server file; throws when the server is down.
		/// </summary>
		public static string File(string name)
		{
			if (!IsUp)
			{
				throw new IOException("The data server is not available (DATA_SERVER_DIR).");
			}
			return Path.Combine(Folder, name);
		}
	}

	/// <summary>
	/// Asks the server for the rows of an additional table.
	/// </summary>
	public class RemotingTableRequest
	{
		/// <summary>
		/// The rows of <serverTableName>.csv, its first line naming the columns.
		/// </summary>
		public static DataTable GetTable(string serverTableName)
		{
			DataTable table = new DataTable(serverTableName);
			string[] lines = System.IO.File.ReadAllLines(DataServer.File(serverTableName + ".csv"));
			foreach (string column in lines[0].Split(','))
			{
				table.Columns.Add(column.Trim());
			}
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim() != "")
				{
					table.Rows.Add(lines[i].Split(','));
				}
			}
			return table;
		}
	}
}

namespace BelbeNix.BullSignal.MarketInterval
{
	/// <summary>
	/// Asks the server for its newest trading day.
	/// </summary>
	public class RemotingMarketRequestDate
	{
		private bool _runAsync = true;
		private bool _isOK = false;
		private DateTime _date;

		/// <summary>
		/// The folder answers at once, so Start always runs to the end before it returns.
		/// </summary>
		public bool RunAsync
		{
			get { return _runAsync; }
			set { _runAsync = value; }
		}

		public bool IsOK
		{
			get { return _isOK; }
		}

		public DateTime Date
		{
			get { return _date; }
		}

		public void Start()
		{
			_isOK = false;
			if (!DataServer.IsUp)
			{
				return;
			}
			foreach (string path in Directory.GetFiles(DataServer.Folder, "*.csv"))
			{
				DateTime date;
				if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(path), "yyyyMMdd",
					CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && (!_isOK || date > _date))
				{
					_date = date;
					_isOK = true;
				}
			}
		}
	}

	public delegate void NewMarketIntervalDataEventHandler(object sender, NewMarketIntervalDataEventArgs e);

	/// <summary>
	/// One trading day's intervals, or an error.
	/// </summary>
	public class NewMarketIntervalDataEventArgs : EventArgs
	{
		public bool Error;
		public string ErrorMessage;
		public ArrayList Intervals = new ArrayList();
		public DateTime Date;
		public bool End;
	}

	/// <summary>
	/// A symbol's prices over one interval, here one trading day.
	/// </summary>
	public class SymbolInterval
	{
		public string Symbol;
		public DateTime EndTime;
		public decimal Open, High, Low, Close, Volume, Value, Trades;
	}

	/// <summary>
	/// Requests the intervals of each day from MinDate to MaxDate.
	/// </summary>
	public abstract class MarketIntervalRequest
	{
		private DateTime _minDate;
		private DateTime _maxDate;

		public event NewMarketIntervalDataEventHandler NewMarketIntervalData;

		public DateTime MinDate
		{
			get { return _minDate; }
			set { _minDate = value; }
		}

		public DateTime MaxDate
		{
			get { return _maxDate; }
			set { _maxDate = value; }
		}

		/// <summary>
		/// Returns at once; the data arrives through NewMarketIntervalData.
		/// </summary>
		public abstract void Start();

		/// <summary>
		/// No event is raised after Cancel.
		/// </summary>
		public abstract void Cancel();

		protected void OnNewMarketIntervalData(NewMarketIntervalDataEventArgs e)
		{
			if (NewMarketIntervalData != null)
			{
				NewMarketIntervalData(this, e);
			}
		}
	}

	/// <summary>
	/// Reads the day files of the server folder on a worker thread, one event a day.
	/// </summary>
	public class RemotingMarketIntervalRequest : MarketIntervalRequest
	{
		private volatile bool _cancelled = false;

		public override void Start()
		{
			_cancelled = false;
			Thread worker = new Thread(new ThreadStart(Run));
			worker.IsBackground = true;
			worker.Start();
		}

		public override void Cancel()
		{
			_cancelled = true;
		}

		private void Run()
		{
			for (DateTime date = MinDate.Date; date <= MaxDate.Date && !_cancelled; date = date.AddDays(1))
			{
				NewMarketIntervalDataEventArgs e = new NewMarketIntervalDataEventArgs();
				e.Date = date;
				e.End = date == MaxDate.Date;
				try
				{
					ReadDay(e);
				}
				catch (Exception ex)
				{
					e.Error = true;
					e.ErrorMessage = ex.Message;
					_cancelled = true;
				}
				OnNewMarketIntervalData(e);
			}
		}

		/// <summary>
		/// Adds the day's intervals; a day without a file has none.
		/// </summary>
		private static void ReadDay(NewMarketIntervalDataEventArgs e)
		{
			string name = e.Date.ToString("yyyyMMdd") + ".csv";
			string path = DataServer.File(name);
			if (!File.Exists(path))
			{
				return;
			}
			string[] lines = File.ReadAllLines(path);
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].Trim() == "")
				{
					continue;
				}
				string[] fields = lines[i].Split(',');
				try
				{
					SymbolInterval interval = new SymbolInterval();
					interval.Symbol = fields[0].Trim();
					interval.EndTime = e.Date;
					interval.Open = decimal.Parse(fields[1], CultureInfo.InvariantCulture);
					interval.High = decimal.Parse(fields[2], CultureInfo.InvariantCulture);
					interval.Low = decimal.Parse(fields[3], CultureInfo.InvariantCulture);
					interval.Close = decimal.Parse(fields[4], CultureInfo.InvariantCulture);
					interval.Volume = decimal.Parse(fields[5], CultureInfo.InvariantCulture);
					interval.Value = decimal.Parse(fields[6], CultureInfo.InvariantCulture);
					interval.Trades = decimal.Parse(fields[7], CultureInfo.InvariantCulture);
					e.Intervals.Add(interval);
				}
				catch (Exception ex)
				{
					throw new FormatException(String.Format("Bad line {0} in {1}: {2}", i + 1, name, ex.Message));
				}
			}
		}
	}
}
