/*
 * Defines a centered, TopMost window that shows a fixed message and has one button, which opens a
 * website in a separate process. The window itself can only be closed from its frame.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace velrelix
{
	/// <summary>
	/// Summary description for crackuser.
	/// </summary>
	public partial class crackuser : System.Windows.Forms.Form
	{

		#region Windows Generated Stuff
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components = null;

public crackuser()
{

InitializeComponent();


}

protected override void Dispose(bool disposing)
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
private void InitializeComponent() {
this.label1 = new System.Windows.Forms.Label();
this.button1 = new System.Windows.Forms.Button();
this.SuspendLayout();

this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
this.label1.Location = new System.Drawing.Point(8, 8);
this.label1.Name = "label1";
this.label1.Size = new System.Drawing.Size(424, 200);
this.label1.TabIndex = 0;
this.label1.Text = "Dear Crack User, I would like to point out to you that Contoso Labs is ONE developer trying to make a living. In June 2006, I made $79.85 in all sales of my products. That\'s two PayPal Flash Button Creators and one Comic Book Millennium sale for those that would like to know. I do not have another source of income. If you find the program useful, please buy it so that I can continue to develop software. If you don\'t then why are you using a crack?";

this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
this.button1.Location = new System.Drawing.Point(184, 216);
this.button1.Name = "button1";
this.button1.Size = new System.Drawing.Size(96, 23);
this.button1.TabIndex = 1;
this.button1.Text = "Website";
this.button1.Click += new System.EventHandler(this.button1_Click);

this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
this.ClientSize = new System.Drawing.Size(440, 262);
this.Controls.Add(this.button1);
this.Controls.Add(this.label1);
this.Name = "crackuser";
this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
this.Text = "Crack User";
this.TopMost = true;
this.ResumeLayout(false);

}
		#endregion

		/// <summary>
		/// Starts a separate process for the address and leaves this window open, since there is no
		/// other button.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.contoso.com/");
		}
	}
}
