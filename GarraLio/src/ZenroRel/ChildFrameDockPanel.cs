/*
 * Shows a tab per child frame, each tab tagged with its frame, beside a row of caption buttons.
 * Selecting a tab activates its frame and loads the button set that the dock manager holds at that
 * tab's index. Created and RemoveWnd add and drop tabs, and UpdateLayout right-aligns the buttons
 * and narrows the tab control to end left of them.
 */
using System;
using GarraLio;

namespace ZenroRel
{
	public class ChildFrameDockPanel : GarraLio.DockPanel
	{
		#region Fields & Properties
		private System.Windows.Forms.TabControl _tabCtrl = null;
		private System.Collections.Generic.List<SOLTELIXCaptionButton> _capWndButtons = null;
		private System.Windows.Forms.TabPage oldActiveTab = null;
		#endregion

		#region Constructors & Destructors
		public ChildFrameDockPanel(DockManager ref2DockManager, System.Windows.Forms.Form owner) :base(ref2DockManager,owner)
		{
			_tabCtrl = new System.Windows.Forms.TabControl();
			_tabCtrl.Left = 0;
			_tabCtrl.Top = 0;
			_tabCtrl.Visible = true;
			Controls.Add(_tabCtrl);
			BackColor = System.Drawing.Color.Gray;
			ForeColor = owner.ForeColor;
			
			CustomChildFrame[] wnds = CustomChildFrame.AllWindowsList;
			for(int i = 0; i < wnds.Length; ++i)
			{
				_tabCtrl.TabPages.Add(wnds[i].Text);
				System.Windows.Forms.TabPage freshTabPage =  _tabCtrl.TabPages[_tabCtrl.TabPages.Count - 1];
				freshTabPage.Tag = wnds[i];
				if(wnds[i] == CustomChildFrame.FocusedChild)
				{	oldActiveTab = null; 
					_tabCtrl.SelectedTab = freshTabPage;}
			}

			// Hooked only after filling, so the initial selection doesn't run the handler and
			// activate a frame.
			_tabCtrl.Selected += new System.Windows.Forms.TabControlEventHandler(_tabCtrl_Selected);

			// The button set comes from List2DOfSOLTELIXCaptionButtons at the selected tab's index,
			// so that list must follow the same order as the tabs.
			ChangingButtons(_tabCtrl.TabPages.IndexOf(_tabCtrl.SelectedTab));
		}
		#endregion

		#region Methods
		public void RemoveWnd(object sender)
		{
			if(this.IsDisposed) return;
			_tabCtrl.SuspendLayout();

			// Unhooked so the removal and reselection below don't activate frames; buttons are
			// swapped once, explicitly, afterwards.
			_tabCtrl.Selected -= new System.Windows.Forms.TabControlEventHandler(_tabCtrl_Selected);

			for(int i = 0; i < _tabCtrl.TabPages.Count; ++i)
			{
				// Tags hold the frame objects, so this is a reference match that drops at most one
				// tab.
				if(_tabCtrl.TabPages[i].Tag == sender)
				{
					_tabCtrl.TabPages.Remove(_tabCtrl.TabPages[i]);
					break;
				}
			}

			// Uses the position of the first focused frame in AllWindowsList as the tab index;
			// with none focused, the selection left by the removal stays.
			for(int i = 0; i < CustomChildFrame.AllWindowsList.Length; ++i)
			{
				if(CustomChildFrame.AllWindowsList[i].Focused)
				{
					_tabCtrl.SelectedIndex = i;
					break;
				}
			}

			ChangingButtons(_tabCtrl.SelectedIndex);

			_tabCtrl.Selected += new System.Windows.Forms.TabControlEventHandler(_tabCtrl_Selected);

			_tabCtrl.ResumeLayout();

			_tabCtrl.Update();
		}
		
		/// <summary>
		/// Takes the old button set off the panel before adding the new one, so one set shows at a
		/// time.
		/// </summary>
		private void ChangingButtons(int index)
		{
			this.SuspendLayout();
			if(_capWndButtons != null)
			{
				for(int i = 0; i < _capWndButtons.Count; ++i)
				{
					Controls.Remove(_capWndButtons[i]);
				}
			}
			_capWndButtons = _ref2DockManager.List2DOfSOLTELIXCaptionButtons[index];
			for(int i = 0; i < _capWndButtons.Count; ++i)
			{
				Controls.Add(_capWndButtons[i]);
			}
			UpdateLayout();
			this.ResumeLayout();
		}

		public void Created(object sender)
		{
			_tabCtrl.TabPages.Add((sender as GarraLio.CustomChildFrame).Text);
			_tabCtrl.TabPages[_tabCtrl.TabPages.Count - 1].Tag = sender;
			
			// Selecting here fires the Selected handler, which activates the new frame if it isn't
			// already the focused one.
			_tabCtrl.SelectedTab = _tabCtrl.TabPages[_tabCtrl.TabPages.Count - 1];

			ChangingButtons(_tabCtrl.SelectedIndex);

			UpdateLayout();
			this.ResumeLayout();
		}
		#endregion

		#region Override Methods
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void _tabCtrl_Selected(object sender, System.Windows.Forms.TabControlEventArgs e)
		{
			// Only the Selected action is handled; a null selection, as after the last tab goes,
			// clears the focused child.
			if(e.Action == System.Windows.Forms.TabControlAction.Selected)
			{
				if(_tabCtrl.SelectedTab != null)
				{
					if(CustomChildFrame.FocusedChild != (_tabCtrl.SelectedTab.Tag as CustomChildFrame)) 
						(_tabCtrl.SelectedTab.Tag as CustomChildFrame).Activate(true);
					ChangingButtons(_tabCtrl.SelectedIndex);
				}
				else CustomChildFrame.FocusedChild = null;
				UpdateLayout();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateLayout();
		}
		#endregion
	
		#region  Auxiliary methods
		/// <summary>
		/// Lays buttons right to left: with a 400×30 panel and two 20×20 buttons, the first gets
		/// Left 365, the second 343, both Top 5, and the tab control Width 328. Buttons move only
		/// when two or more exist and the first two are non-null.
		/// </summary>
		private void UpdateLayout()
		{
			this.SuspendLayout();
			if(_capWndButtons == null) return;
			if(_capWndButtons.Count > 1)
			{
				if(_capWndButtons[0] != null && _capWndButtons[1] != null)
				{
					int delta = 0;
					for(int i = 0; i < _capWndButtons.Count; ++i)
					{
						if(i == 0) _capWndButtons[i].Left = this.Width - _capWndButtons[i].Width - 15 - delta; 
						else _capWndButtons[i].Left = _capWndButtons[i - 1].Left - _capWndButtons[i].Width - 2;
						_capWndButtons[i].Top = (this.Height - _capWndButtons[i].Height) / 2;
						delta = _capWndButtons[i].Left;
					}
				}
				_tabCtrl.Width = _capWndButtons[_capWndButtons.Count - 1].Left - 15;
			}
			this.ResumeLayout();
		}
		#endregion
	}
}
