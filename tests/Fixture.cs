using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelbeNix.DataManager.Tests
{
	/// <summary>
	/// Databases made from the schema, server folders, and reach into the forms' handlers.
	/// </summary>
	static class Fixture
	{
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "dm-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Makes a database from BullStore.sql in a new folder and attaches it.
		/// </summary>
		public static string NewDatabase()
		{
			string folder = NewFolder();
			BullStore.DataFolder = folder;
			SqliteConnection.CreateFile(Path.Combine(folder, "BullStore.mdf"));
			Exec(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BullStore.sql")));
			return folder;
		}

		/// <summary>
		/// Makes a server folder with the given files (name, lines) and points DATA_SERVER_DIR at it.
		/// </summary>
		public static string NewServer(params string[] nameAndText)
		{
			string folder = NewFolder();
			for (int i = 0; i < nameAndText.Length; i += 2)
			{
				File.WriteAllText(Path.Combine(folder, nameAndText[i]), nameAndText[i + 1]);
			}
			Environment.SetEnvironmentVariable("DATA_SERVER_DIR", folder);
			return folder;
		}

		public static void Exec(string sql)
		{
			using (SqliteConnection conn = (SqliteConnection)BullStore.CreateConnection())
			using (SqliteCommand cmd = new SqliteCommand(sql, conn))
			{
				conn.Open();
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The rows of a query, each as its values joined by '|'.
		/// </summary>
		public static List<string> Rows(string sql)
		{
			List<string> rows = new List<string>();
			using (SqliteConnection conn = (SqliteConnection)BullStore.CreateConnection())
			using (SqliteCommand cmd = new SqliteCommand(sql, conn))
			{
				conn.Open();
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						reader.GetValues(values);
						rows.Add(String.Join("|", values));
					}
				}
			}
			return rows;
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		/// <summary>
		/// Runs a form's private event handler as a click would.
		/// </summary>
		public static void Handle(object target, string handler)
		{
			try
			{
				target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(target, new object[] {target, EventArgs.Empty});
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}
	}

	/// <summary>
	/// While it lives, closes each message box shown on this thread with Answer, and keeps its text.
	/// </summary>
	class ModalBoxes : IDisposable
	{
		public List<string> Texts = new List<string>();
		public DialogResult Answer = DialogResult.OK;
		private Timer _timer = new Timer();

		public ModalBoxes()
		{
			_timer.Interval = 50;
			_timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					if (form.GetType().Name == "MessageBoxForm" && form.Visible)
					{
						Texts.Add(Fixture.Field<string>(form, "msgbox_text"));
						form.DialogResult = Answer;
					}
				}
			};
			_timer.Start();
		}

		public string All
		{
			get { return String.Join("\n", Texts); }
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}
}
