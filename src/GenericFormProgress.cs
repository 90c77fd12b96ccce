/*
 * Shows a fixed-size dialog with a title, a message label and a progress bar. The caller sets the
 * title and first message through the constructor, then changes the text through Message and moves
 * the bar through Step. Cancel only sets DialogResult, so the caller decides what stops.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Summary description for GenericFormProgress.
	/// </summary>
	public class GenericFormProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button cancelBT;
		private System.Windows.Forms.Label message;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GenericFormProgress(string title, string startupMessage)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = Preferences.AppIcon;
			Text = title;
			// This runs after InitializeComponent because the label only exists once that method
			// has created it.
			Message = startupMessage;

			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		public string Message 
		{
			set { message.Text = value; }
		}

		public void Step(int percentCompleted)
		{
			// The bar's Maximum is 10000 and its Minimum is 0, so 5000 shows half full; a value
			// outside that range makes ProgressBar throw.
			progressBar.Value = percentCompleted;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cancelBT = new System.Windows.Forms.Button();
            this.message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 24);
            this.progressBar.Maximum = 10000;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(280, 24);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 0;
            // 
            // cancelBT
            // 
            this.cancelBT.Location = new System.Drawing.Point(216, 56);
            this.cancelBT.Name = "cancelBT";
            this.cancelBT.Size = new System.Drawing.Size(72, 24);
            this.cancelBT.TabIndex = 1;
            this.cancelBT.Text = "Cancel";
            this.cancelBT.Click += new System.EventHandler(this.cancelBT_Click);
            // 
            // message
            // 
            this.message.Location = new System.Drawing.Point(8, 8);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(104, 16);
            this.message.TabIndex = 2;
            // 
            // GenericFormProgress
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(298, 87);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.message,
                                                                          this.cancelBT,
                                                                          this.progressBar});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GenericFormProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
		#endregion

		private void cancelBT_Click(object sender, System.EventArgs e)
		{
			// On a form shown with ShowDialog, setting DialogResult closes it and returns Cancel
			// to the caller.
			DialogResult = DialogResult.Cancel;	
		}
	}
}
