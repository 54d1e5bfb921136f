using System;
using System.Windows.Forms;
using LicenseProtection;

namespace bookcatalog
{
	/// <summary>
	/// The main window: it runs the licence check at load and closes when the check fails.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		public Form1()
		{
			this.Text = "Book Catalog";
			this.Load += new System.EventHandler(this.Form1_Load);
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			LicenseApp license = new LicenseApp("Contoso Labs", "bookcatalog", "878b1dd482d3125ea9af1bfe7326bafa3e4ec93a3246ad535fdfd6764448ed3a", "http://www.contoso.com/");
			if (!license.StartProgram())
			{
				this.Close();
			}
		}
	}
}
