// Stand-in for the maker's data agent, which signs in to the remote market data server. Sign-in
// is not rebuilt: logging in means confirming the server folder (DATA_SERVER_DIR).
using System;
using System.Collections;
using System.Windows.Forms;
using BelbeNix.BullSignal;

namespace BelbeNix.Agent
{
	/// <summary>
	/// The agent this program talks to.
	/// </summary>
	public class RemotingAgent
	{
		private static DataAgent _dataAgent = new DataAgent();

		public static DataAgent DataAgent
		{
			get { return _dataAgent; }
		}
	}

	/// <summary>
	/// Connects to the data server and records what it did.
	/// </summary>
	public class DataAgent
	{
		private bool _loggedIn = false;
		private ArrayList _messages = new ArrayList();

		public bool LoggedIn
		{
			get { return _loggedIn; }
		}

		public bool IsServerDown
		{
			get { return !DataServer.IsUp; }
		}

		public void Start()
		{
			Record("Agent started.");
		}

		/// <summary>
		/// Asks to log in to the server folder; logged in when confirmed and the folder exists.
		/// </summary>
		public void PropertyBox()
		{
			if (MessageBox.Show("Log in to the data server at\r\n" + DataServer.Folder + " ?", "DataAgent.NET",
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
			{
				_loggedIn = DataServer.IsUp;
				Record(_loggedIn ? "Logged in to " + DataServer.Folder + "." : "Login failed: the server is down.");
			}
		}

		/// <summary>
		/// Shows the messages the agent recorded.
		/// </summary>
		public void MessageHistoryBox(IWin32Window owner)
		{
			string text = _messages.Count == 0 ? "No messages." : String.Join("\r\n", (string[])_messages.ToArray(typeof(string)));
			MessageBox.Show(owner, text, "Message History", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void Record(string message)
		{
			_messages.Add(DateTime.Now.ToString("g") + "  " + message);
		}
	}
}
