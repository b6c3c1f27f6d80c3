using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;

using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace GarraLio
{
	/// <summary>
	/// Client-area panel that paints itself double-buffered so that resizing it does not flicker.
	/// </summary>
	public class MDIClientClass : System.Windows.Forms.Control
	{
		private System.ComponentModel.Container components = null;

		public MDIClientClass()
		{
			InitializeComponent();

			// These four styles together route all painting through one buffered paint pass and
			// repaint the whole area on every resize.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// MDIClientClass
			// 

			BackColor = Color.DarkSalmon;
			Name = "MDIClientClass";
			Size = new Size(264, 208);
		}
		#endregion
	}
}
