/*
 * Bare driver window with no controls that keeps the driver core it is given and sets only its
 * size, icon and title.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace nsMisanex485
{
	/// <summary>
	/// Окно драйвера, открываемое кнопкой RunSPK
	/// </summary>
	public class Form1 : Form
	{
		private Misanex485DriverCore _DrvCore;

		public Form1(Misanex485DriverCore drvCore)
		{
			_DrvCore = drvCore;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
			this.SuspendLayout();
			this.ClientSize = new Size(320, 200);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "Form1";
			this.Text = "Misanex485";
			this.ResumeLayout(false);
		}
	}
}
