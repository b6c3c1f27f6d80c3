/*
 * Hosts settings pages in a two-pane window. The tree lists category nodes whose child nodes carry
 * a Control in Tag, and selecting a child moves that control beside the tree, hiding the previous
 * one. Initialize stores the application and appends the global-settings item to the main window's
 * adjustments menu. PostInitialize then subscribes to the database manager's user-change event, so
 * it relies on the App set by Initialize. Pages whose controls are disposed drop out of the tree
 * through the Disposed handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace nsAdjustmentManager
{
	public class AdjustmentForm : System.Windows.Forms.Form
	{
		#region Instance Variables
		private System.Windows.Forms.TreeView treeView1;
		private SCADATools.CSCADAMainFrame MainWnd { get { return App.MainWnd as SCADATools.CSCADAMainFrame;}}

		private System.ComponentModel.IContainer components = null;
		SCADATools.CSCADAApp App = null;
		/// <summary>
		/// Enabled by OnUserChanged only for access levels 0 and 1.
		/// </summary>
		public System.Windows.Forms.MenuItem GlobalAdjustmentsMenuItem =
			new System.Windows.Forms.MenuItem();
		/// <summary>
		/// Page currently shown to the right of the tree, or null before the first selection.
		/// </summary>
		System.Windows.Forms.Control VisibleControl = null;
		#endregion
		public AdjustmentForm()
		{
			InitializeComponent ();
		}
		#region Methods
		public void Initialize (SCADATools.CSCADAApp app)
		{
			App = app;			
			this.GlobalAdjustmentsMenuItem.Text = DalreVia.CLanguageSupport._G("GlobalSettings");
			// The form is built before the language is loaded, so the caption is taken again here.
			this.Text = DalreVia.CLanguageSupport._G("Settings");
			// The menu is created only when it does not exist yet, so an existing menu keeps its
			// items and gets this one appended.
			if (this.MainWnd.AdjustmentsItem.Menu == null)
				this.MainWnd.AdjustmentsItem.Menu = new ContextMenu ();
			this.MainWnd.AdjustmentsItem.Menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{this.GlobalAdjustmentsMenuItem});
		}

		public void PostInitialize()
		{
			App.DBManager.UserChanged+= new SCADATools.MainDataBase.UserChangedDelegate (OnUserChanged);
		}
		protected void OnUserChanged ( string s, int access)
		{
			if( access == 0 || access == 1 )
			{
				GlobalAdjustmentsMenuItem.Enabled = true;
			}
			else
			{
				GlobalAdjustmentsMenuItem.Enabled = false;
			}
		}
		public bool CreateNode ( string nodeName)
		{
			if (nodeName == "")
				return false;

			TreeNode node = new TreeNode (nodeName);
			treeView1.Nodes.Add (node);
			return true;
		}

		public bool AddNodeItem ( string nodeName, string itemName, Control ctl)
		{
			if( nodeName == "" || itemName == "" || ctl == null)
				return false;

			TreeNodeCollection nodeCollection = treeView1.Nodes;
			bool nodeFound = false;
			// The loop does not stop at the first match, so each category with this name gets its
			// own child node for the same control.
			foreach ( TreeNode node in nodeCollection)
			{
				if ( node.Text == nodeName)
				{
					TreeNode sub_node = new TreeNode ();
					sub_node.ExpandAll();
                    sub_node.Text = itemName;
					sub_node.Tag = ctl;
					ctl.Disposed += new EventHandler(ctl_Disposed);
					node.Nodes.Add (sub_node);
					nodeFound = true;
				}
			}
			// An unknown category is created with the item under it, and the control starts hidden
			// until it is selected.
			if ( !nodeFound )
			{
				TreeNode node = new TreeNode (nodeName);
				TreeNode sub_node = new TreeNode (nodeName);
				treeView1.Nodes.Add(node);
				
				sub_node.Text = itemName;
				sub_node.Tag = ctl;
				ctl.Disposed += new EventHandler(ctl_Disposed);
				node.Nodes.Add(sub_node);
				node.ExpandAll();
				ctl.Visible = false;
			}
			return true;
		}

		private void ctl_Disposed(object sender, EventArgs e)
		{
			RemoveNodeItem(sender as Control);
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			foreach (TreeNode node in treeView1.Nodes)  node.ExpandAll();
		}
		/// <summary>
		/// Removes at most one child per category. The break matters because removing from
		/// node.Nodes while enumerating it would break the enumerator.
		/// </summary>
		private void RemoveNodeItem ( Control ctl)
		{
			if ( ctl == null)
				return;

			TreeNodeCollection nodeCollection = treeView1.Nodes;
			foreach ( TreeNode node in nodeCollection)
			{
				 foreach (TreeNode sub_node in node.Nodes)
				 {
					 if (sub_node.Tag == ctl)
					 {
						 sub_node.Remove();
						 break;
					 }
				 }
			}
		}
		#endregion
		#region Form Events
		private void treeView1_AfterSelect_1(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			Control ctl = e.Node.Tag as Control;
			// Category nodes carry no Tag and are ignored.
			if ( null == ctl)
				return;
			
			if ( VisibleControl != ctl)
			{
				if (VisibleControl != null)
					VisibleControl.Visible = false;
				VisibleControl = ctl;
				VisibleControl.Parent = this;
				// The page is placed 10 pixels right of the tree and stretched to the outer form
				// width less 10, e.g. a tree right edge of 204 and Width 900 give Left 214 and
				// width 676.
				VisibleControl.Location = new Point (treeView1.Right+10,treeView1.Top);
				VisibleControl.Width = Width-VisibleControl.Left-10;
				VisibleControl.Height = treeView1.Height;
				VisibleControl.Visible = true;
			}	// else Do Nothing
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Keeps the tree 50 pixels short of the outer form height, e.g. Height 500 and Top 12
			// give 438, and matches the page height to it. A disposed page is left alone.
			treeView1.Height = Height -treeView1.Top-50;
			if (VisibleControl != null && !VisibleControl.IsDisposed)
			{
				VisibleControl.Width = Width-VisibleControl.Left-10;
				VisibleControl.Height = treeView1.Height;
			}
			base.OnSizeChanged(e);
		}
		#endregion
		#region Component Designer generated code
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustmentForm));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.AccessibleName = "";
            this.treeView1.BackColor = System.Drawing.Color.RoyalBlue;
            this.treeView1.ForeColor = System.Drawing.Color.White;
            this.treeView1.Location = new System.Drawing.Point(12, 12);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(192, 435);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect_1);
            // 
            // AdjustmentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(892, 459);
            this.Controls.Add(this.treeView1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AdjustmentForm";
            this.Opacity = 0.97;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = DalreVia.CLanguageSupport._G("Settings");
            this.ResumeLayout(false);

		}
		#endregion
	}
}
