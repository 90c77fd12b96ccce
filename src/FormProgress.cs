using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using BelbeNix.Utils;
using BelbeNix.Controls;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Summary description for FormProgress.
	/// </summary>
	public partial class FormProgress : System.Windows.Forms.Form
	{
		/// <summary>
		/// The bar starts at 5% so it shows movement before the task reports anything. Task
		/// progress is then mapped into the 5..100 range.
		/// </summary>
		private const int StartupPercent = 5;
		private const int CompletePercent = 100;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.ProgressBar progressBar;
		private IUpdateTask _updateTask = null;
		internal string ClosingMessage = null;

		public FormProgress()
		{
			//
			// Required for Windows Form Designer support
			// 
			InitializeComponent();

			Icon = Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Sets the update task and hooks into its events.
		/// </summary>
		public IUpdateTask UpdateTask
		{
			// Each assignment subscribes to the new task's events. The form unhooks only the task
			// it holds when it closes or is cancelled.
			set
			{
				_updateTask = value;
				_updateTask.StatusChanged += new EventHandler(UpdateTask_StatusChanged);
				_updateTask.UpdateComplete += new EventHandler(UpdateTask_UpdateComplete);
				_updateTask.ExceptionThrown += new ExceptionEventHandler(UpdateTask_ExceptionThrown);
			}

			get
			{
				return _updateTask;
			}
		}

		private void UnhookEvents()
		{
			if (_updateTask != null)
			{
				_updateTask.StatusChanged -= new EventHandler(UpdateTask_StatusChanged);
				_updateTask.UpdateComplete -= new EventHandler(UpdateTask_UpdateComplete);
				_updateTask.ExceptionThrown -= new ExceptionEventHandler(UpdateTask_ExceptionThrown);
			}
		}

		/// <summary>
		/// Called when the form first loads.
		/// </summary>
		private void FormProgress_Load(object sender, System.EventArgs e)
		{
			progressBar.Value = StartupPercent;
			timer.Enabled = true;
		}

		/// <summary>
		/// Called when the form closes.
		/// </summary>
		private void FormProgress_Closed(object sender, System.EventArgs e)
		{
			// Events are unhooked before cancelling, so anything the task raises while stopping
			// never reaches a closed form.
			UnhookEvents();
			if (_updateTask != null)
			{
				_updateTask.CancelUpdate();
			}
		}

		/// <summary>
		/// This is a one-shot timer. It is disabled first so StartUpdate runs once, and the delay
		/// lets the dialog paint before work begins. BeginInvoke runs StartUpdate on a pool thread,
		/// so task events arrive off the UI thread.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			timer.Enabled = false;
			if (_updateTask != null)
			{
				lblInfo.Text = "Please wait...";
				lblInfo.Refresh();
				(new EmptyDelegate(_updateTask.StartUpdate)).BeginInvoke(null, new object());
			}

		}

		/// <summary>
		/// Closing also triggers FormProgress_Closed, which calls CancelUpdate a second time.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			if (_updateTask != null)
			{
				_updateTask.CancelUpdate();
			}
			UnhookEvents();
			Close();
		}

		/// <summary>
		/// Called in a separate thread, invoke UpdateTaskReal_StatusChanged.
		/// </summary>
		private void UpdateTask_StatusChanged (Object sender, EventArgs e)
		{
			// Invoke moves the call onto the UI thread and blocks the worker until the handler
			// returns.
			Object[] p = {sender, e};
			Invoke (new EventHandler (UpdateTaskReal_StatusChanged), p);
		}

		/// <summary>
		/// Called in a separate thread, invoke UpdateTaskReal_UpdateComplete.
		/// </summary>
		private void UpdateTask_UpdateComplete (Object sender, EventArgs e)
		{
			Object[] p = {sender, e};
			Invoke (new EventHandler (UpdateTaskReal_UpdateComplete), p);
		}

		/// <summary>
		/// Called in a separate thread, invoke UpdateTaskReal_ExceptionThrown.
		/// </summary>
		private void UpdateTask_ExceptionThrown (Object sender, ExceptionEventArgs e)
		{
			Object[] p = {sender, e};
			Invoke (new ExceptionEventHandler (UpdateTaskReal_ExceptionThrown), p);
		}

		/// <summary>
		/// Updates the progress bar and status label.
		/// </summary>
		private void UpdateTaskReal_StatusChanged (Object sender, EventArgs e)
		{
			lblInfo.Text = _updateTask.StatusText;
			int percentComplete = _updateTask.PercentComplete;
			// Clamping keeps Value inside the bar's 0..100 range, because ProgressBar throws
			// outside Minimum..Maximum.
			percentComplete = Math.Max(0, Math.Min(CompletePercent, percentComplete));
			// For example, 50% gives 95*50/100+5 = 52. The range 0..100 maps to 5..100.
			int displayPercent = (CompletePercent - StartupPercent)*percentComplete/CompletePercent + StartupPercent;
			progressBar.Value = displayPercent;
		}

		/// <summary>
		/// Called when the download is complete.
		/// </summary>
		private void UpdateTaskReal_UpdateComplete (Object sender, EventArgs e)
		{
			progressBar.Value = CompletePercent;
			// The caller reads ClosingMessage after the dialog has closed. It is taken before
			// DialogResult is set, which under Mono closes the form and cancels the task at once.
			ClosingMessage = "Update complete!\r\n" + UpdateTask.Report;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Called when an exception is thrown while downloading.
		/// </summary>
		private void UpdateTaskReal_ExceptionThrown (Object sender, ExceptionEventArgs e)
		{
			// An empty message shows no box, but the form still closes with Cancel.
			if (! e.Exception.Message.Equals(String.Empty)) {
				string msg = e.Exception.Message;
				MessageBox.Show(
					this, "A problem occured while downloading data:\r\n" + msg, 
			Preferences.AppName, MessageBoxButtons.OK, 
					MessageBoxIcon.Warning);
			}
			e.Handled = true;
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
