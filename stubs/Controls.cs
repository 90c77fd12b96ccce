// Stand-in for the maker's BelbeNix.Controls library: the look-and-feel hook and the About box.
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// The maker's look-and-feel. The stand-in keeps the default look of Windows Forms.
	/// </summary>
	public class Themes
	{
		public static void ApplyThemes(Control control)
		{
		}
	}

	/// <summary>
	/// Shows the program's name, version and copyright.
	/// </summary>
	public class FormAbout : Form
	{
		private Label _label;

		public FormAbout()
		{
			Text = "About " + Application.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 110);
			_label = new Label();
			_label.Location = new Point(16, 16);
			_label.Size = new Size(288, 52);
			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(224, 72);
			Controls.Add(_label);
			Controls.Add(okButton);
			AcceptButton = okButton;
			Copyright = "";
		}

		public string Copyright
		{
			set { _label.Text = Application.ProductName + " " + Application.ProductVersion + "\r\n" + value; }
		}
	}
}
