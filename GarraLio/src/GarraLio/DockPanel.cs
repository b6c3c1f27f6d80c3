/*
 * Lays out docked bars in rows along one edge of a form and lets the user drag them between rows
 * or pull them off into a floating container. Rows live in _RowBarsList as lists of controls, and
 * a row's extent is worked out on demand from its children's bounds, so CalcTotalDockSize and
 * DockPanel_DockChanged can fit the panel's thickness to its contents. DoDock puts a bar into a
 * row and hooks its mouse and size events, and DoUndock removes those hooks again. The hooked
 * mouse handlers run a drag that is set up on press, moves or undocks the bar on move, and moves
 * it to another row on release. After each change, ResortControls drops empty rows and restacks
 * the rows, and DockPanel_DockChanged resizes the panel.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarraLio
{
	public class DockPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Owner form, given as Owner to the floating container created when a bar is dragged off
		/// the panel.
		/// </summary>
		protected Form _Owner = null;   

		private System.Windows.Forms.Button Btn;
		
		private System.Drawing.Color oldcolor;

        /// <summary>
        /// Starts as Unknown. Every layout method checks the site through IsHorizontalSite and
        /// IsVerticalSite, and both are false unless the site is one of the four edges, so most
        /// layout branches do nothing until DockSite is set.
        /// </summary>
        private enmDockSite _DockSite = enmDockSite.Unknown;

        protected enum enmHitPosition
        {
            None = 0,
            Client = 1,
            CaptionDragZone = 2,
            CaptionMenu = 3,
            CaptionButton = 4,
            TopSize = 5,
            LeftSize = 6,
            BottomSize = 7,
            RightSize = 8,
            TopLeftSize = 9,
            TopRightSize = 10,
            BottomLeftSize = 11,
            BottomRightSize = 12
        }

        /// <summary>
        /// Caption marks a bar drag that is in progress between ctrl_MouseDown and ctrl_MouseUp.
        /// </summary>
        private enum enmDragOperation
        {
            None = 0,
            Caption = 1,
            ChangeSize = 2
        }

		protected DockManager _ref2DockManager = null;

		/// <summary>
		/// Width in pixels of the grab strip at a bar's leading edge that HitTest reports as the
		/// drag zone: the left edge on horizontal sites and the top edge on vertical ones.
		/// </summary>
		private int BorderSize = 10;
		/// <summary>
		/// Each element is an ArrayList holding the bars of one row. Row 0 sits nearest coordinate
		/// 1, and the rows that follow are stacked outward. SortControlsInRowByLocation keeps the
		/// bars in a row ordered by position along the row, and empty rows are removed by
		/// ResortControls and DoUndock.
		/// </summary>
		private ArrayList _RowBarsList = new ArrayList();
		private DockPanel.enmHitPosition HitPosition;    

		private DockPanel.enmDragOperation DragOperation;  

		/// <summary>
		/// Release point in panel client coordinates; ctrl_MouseUp recomputes it to choose the
		/// target row.
		/// </summary>
		private System.Drawing.Point MDIClientPt;  

		private System.Windows.Forms.Control oldctrl = null;
		private System.Windows.Forms.Control _DraggedControl = null;  

		/// <summary>
		/// Point where the mouse was pressed inside the bar. ctrl_MouseMove subtracts it so the bar
		/// keeps the same grab offset under the cursor.
		/// </summary>
		private System.Drawing.Point WndPt;  

		/// <summary>
		/// Total content size taken when a drag starts. It limits how far outward the bar can move,
		/// and it is reset to zero when the drag ends.
		/// </summary>
		private System.Drawing.Size FullDockSize;  
		/// <summary>
		/// Far corner of the dragged bar's row, taken at mouse down. While _DraggedControl is set,
		/// GetRowBottomRightPoint returns this for that row, so the row's extent does not follow
		/// the moving bar.
		/// </summary>
		private Point _szDraggedRowBottomRight;

		/// <summary>
		/// Subscribes to DockChanged, so setting Dock sizes the panel to its contents.
		/// </summary>
		public DockPanel(DockManager ref2DockManager , Form owner)
		{
			InitializeComponent();
			this.DockChanged += new EventHandler(DockPanel_DockChanged);

			_ref2DockManager = ref2DockManager;
			_Owner = owner;
		}

	

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null)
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
		protected void InitializeComponent()
		{
			this.BackColor = Color.RoyalBlue;
			this.Name = "DockPanel";
			this.Size = new System.Drawing.Size(632, 104);
		

		}
		#endregion
		#endregion



		/// <summary>
		/// With no rows, setting the site collapses the panel to zero thickness along the docking
		/// axis, or to zero in both dimensions for any site that is not an edge. With rows present,
		/// only the field changes and sizing is left to DockPanel_DockChanged.
		/// </summary>
		public enmDockSite DockSite
        {
            get
            {
                return _DockSite;
            }

            set
            {
                _DockSite = value;

                switch (_DockSite)
                {
                    case enmDockSite.Left:
                        if (_RowBarsList.Count == 0)
                            this.Width = 0;
                        break;

                    case enmDockSite.Right:
                        if (_RowBarsList.Count == 0)
                            this.Width = 0;
                        break;

                    case enmDockSite.Top:
                        if (_RowBarsList.Count == 0)
                            this.Height = 0;
                        break;

                    case enmDockSite.Bottom:
                        if (_RowBarsList.Count == 0)
                            this.Height = 0;
                        break;

                    default:
                        if (_RowBarsList.Count == 0)
                        {
                            this.Width = 0;
                            this.Height = 0;
                        }
                        break;
                }
            }
        }

		public bool IsVerticalSite
        {
            get
            {
                return _DockSite == enmDockSite.Left || _DockSite == enmDockSite.Right;
            }
        }

		public bool IsHorizontalSite
        {
            get
            {
                return _DockSite == enmDockSite.Top || _DockSite == enmDockSite.Bottom;
            }
        }

		public DockManager Ref2DockManager
		{
			get
			{
				return _ref2DockManager;
			}
		}

		/// <summary>
		/// Sets the thickness to the content extent plus one pixel. For example, rows whose lowest
		/// Bottom is 52 give a height of 53. Other code calls this directly with null arguments
		/// after each layout change. It throws ApplicationException for any site other than the
		/// four edges, so it must not run while DockSite is Unknown or Float.
		/// </summary>
		protected void DockPanel_DockChanged(object sender, EventArgs e)
        {
            Size szTotalSize = CalcTotalDockSize();
            switch (DockSite)
            {
                case enmDockSite.Left:
                    this.Width = szTotalSize.Width + 1;
                    break;

                case enmDockSite.Top:
                    this.Height = szTotalSize.Height + 1;
                    break;

                case enmDockSite.Bottom:
                    this.Height = szTotalSize.Height + 1;
                    break;

                case enmDockSite.Right:
                    this.Width = szTotalSize.Width + 1;
                    break;

                default:
                    throw new ApplicationException();
            }

            this.Invalidate();
        }

		/// <summary>
		/// Returns the largest Right and Bottom among the row's bars, both starting at -1, so an
		/// empty row yields (-1,-1). For example, bars with Right 120 and 250 and Bottom 26 and 30
		/// give (250,30). The row index must be valid.
		/// </summary>
		public System.Drawing.Point GetRowBottomRightPoint(int row)
		{
        
			Point szRowSize = new Point(-1, -1);
			ArrayList rowbars = _RowBarsList[row] as ArrayList;

			if(_DraggedControl != null && rowbars.Contains(_DraggedControl))
                return _szDraggedRowBottomRight; // the row will always denote the _DraggedControl

			foreach(Control ctl in rowbars)
			{
                if (szRowSize.Y < ctl.Bottom)
                    szRowSize.Y = ctl.Bottom;
                if (szRowSize.X < ctl.Right)
                    szRowSize.X = ctl.Right;
            }
			
			return szRowSize;
		}

		/// <summary>
		/// Takes the maximum of both coordinates over all rows, whatever the orientation; gives
		/// (0,0) when there are no rows.
		/// </summary>
		public System.Drawing.Size CalcTotalDockSize()
		{
			Size szTotalSize = new Size(0, 0);

			for(int i = 0; i < _RowBarsList.Count; ++i)
			{
                Point szR = GetRowBottomRightPoint(i);
                if(szTotalSize.Width < szR.X)
                    szTotalSize.Width = szR.X;
        		if(szTotalSize.Height < szR.Y)
	                szTotalSize.Height = szR.Y;
			}
			
			return szTotalSize;		
		}

		/// <summary>
		/// Scans from the last row back to row 0 and returns the first row where the summed bar
		/// lengths plus the new bar fit within the panel's current length. Gaps between bars are
		/// not counted. For example, with width 632 and bars of 200 and 300 in the row, a 120-wide
		/// bar fits (620) but a 140-wide one does not. Returns -1 when no row fits or the site is
		/// not an edge.
		/// </summary>
		public virtual int GetBestRowToDock(Control ctl)
		{
			for(int row = _RowBarsList.Count - 1; row >= 0; --row)
			{
				if(IsHorizontalSite)
				{
					int total = 0;
					foreach(Control c in _RowBarsList[row] as ArrayList)
						total += c.Width;
					if(total + ctl.Width <= this.Width)
						return row;
				}
				else if(IsVerticalSite)
				{
					int total = 0;
					foreach(Control c in _RowBarsList[row] as ArrayList)
						total += c.Height;
					if(total + ctl.Height <= this.Height)
						return row;
				}
            }
			
			return -1;
		}

		/// <summary>
		/// A row index equal to Count stands for a new row appended at the end, so it is always
		/// accepted. Negative rows are refused. The bar itself is left out of the sum, so a bar
		/// already in the row is counted only once.
		/// </summary>
		public virtual bool CanDockToRow(Control ctrl, int row)
		{
			if(row < 0)
				return false;
	
			if(row == _RowBarsList.Count)
				return true;
				
			if(IsHorizontalSite)
			{
				int total = 0;
				foreach(Control c in _RowBarsList[row] as ArrayList)
					if(c != ctrl) total += c.Width;
				if(total + ctrl.Width <= this.Width)
					return true;
			}
			else if(IsVerticalSite)
			{
				int total = 0;
				foreach(Control c in _RowBarsList[row] as ArrayList)
					if(c != ctrl) total += c.Height;
				if(total + ctrl.Height <= this.Height)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Places the bar at Pos along the row. Across the row it starts at 1 for row 0, or at the
		/// previous row's far edge otherwise. The row must already exist. The bar is inserted at
		/// the front of the row, and then SortControlsInRowByLocation reorders the row and moves
		/// neighbours out of overlap around this bar.
		/// </summary>
		public virtual void DockToRow(int row, int Pos, Control ctrl)
		{
			int space = 1;
			if(IsHorizontalSite)
			{		
				if(row == 0)
					ctrl.Location = new Point(Pos, space);
				else
					ctrl.Location = new Point(Pos, GetRowBottomRightPoint(row - 1).Y);
			}
			else if (IsVerticalSite)
			{
				if(row == 0)
					ctrl.Location = new Point(space, Pos);
				else
					ctrl.Location = new Point(GetRowBottomRightPoint(row - 1).X, Pos);
            }
			
			(_RowBarsList[row] as ArrayList).Insert(0, ctrl);
			SortControlsInRowByLocation(row, false, ctrl);
		}

		/// <summary>
		/// Maps the point to a row and appends an empty row when GetRowByPos returns Count. The
		/// coordinate along the row is clamped to at least 1 before docking.
		/// </summary>
		public virtual void DockToPos(System.Drawing.Point pt, Control ctrl)
		{
			int space = 1;
			int row = GetRowByPos(pt);
			if(row >= 0)
			{
				if(row >= _RowBarsList.Count)
					_RowBarsList.Add(new ArrayList());

				if(IsHorizontalSite)
				{
					if(pt.X < space)
						pt.X = space;
					DockToRow(row, pt.X, ctrl);
				}
				else if(IsVerticalSite)
				{
					if(pt.Y < space)
						pt.Y = space;
					DockToRow(row, pt.Y, ctrl);
				}
			}
		}

		/// <summary>
		/// Row i covers the band from the previous row's far edge up to its own far edge, with the
		/// first band starting at 1. A point on or past the last row's far edge returns Count, which
		/// callers treat as a new row. Any other miss, including an empty panel, returns row 0.
		/// </summary>
		public virtual int GetRowByPos(System.Drawing.Point pt)
		{
			// szTestRowSize carries the previous row's far edge, which is the lower bound of the
			// next band. Example on a horizontal site, with rows ending at Y 27 and 54: Y 30 gives
			// row 1, Y 60 gives 2 (a new row), and Y 0 falls through to 0.
			int space = 1;
			Point szTestRowSize = new Point(space,space);
			for(int i = 0; i < _RowBarsList.Count; ++i)
			{
				Point szRowSize = GetRowBottomRightPoint(i);
				if (IsHorizontalSite)
				{
					if( pt.Y >= szTestRowSize.Y && pt.Y< szRowSize.Y)
						return i;					        
				}
				else if (IsVerticalSite)
				{
					if( pt.X >= szTestRowSize.X && pt.X< szRowSize.X)
						return i;					
                }

				szTestRowSize.X = szRowSize.X;
				szTestRowSize.Y = szRowSize.Y;
            }

			// check if on the end of the bars

			int lastrow = _RowBarsList.Count - 1;
			if(lastrow >= 0)
			{
				if (IsHorizontalSite)
				{	if(pt.Y >= GetRowBottomRightPoint(lastrow).Y)
						return lastrow + 1;
				}
				else if (IsVerticalSite)
				{
					if(pt.X >= GetRowBottomRightPoint(lastrow).X)
						return lastrow + 1;					
				}
			}
			return 0;
		}

		/// <summary>
		/// Orientation comes from IsHorizontalSite and IsVerticalSite. The method first sorts the
		/// row by position and then removes overlaps, either by spreading bars forward from the
		/// first bar or by working outward from DockedControl.
		/// </summary>
		protected void SortControlsInRowByLocation(int row, bool bVert, Control DockedControl)
		{
			// if there's only one control - forget it !
			if(_RowBarsList.Count <= row)
				return;
			if((_RowBarsList[row] as ArrayList).Count < 2)
				return;

			ArrayList ctrls = _RowBarsList[row] as ArrayList;
			// sorting array by " < " algoritme
			for(int i = 0; i < ctrls.Count - 1; ++i)
			{
				// Selection sort: for each slot it finds the smallest position among the later
				// bars. Because of the >= test, ties go to the later index. Lefts below 1 are
				// clamped to 1 on horizontal sites as bars are visited.
				int min_index = -1;

				// filter first control
				Control cnext = ctrls[i] as Control;
				if(IsHorizontalSite)
				{
					if(cnext.Left < 1)
						cnext.Left = 1;
				}

				Point pt = cnext.Location;

				for(int j = i + 1; j < ctrls.Count; ++j)
				{
					cnext = ctrls[j] as Control;
					if(IsHorizontalSite)
					{
						if(cnext.Left < 1)
							cnext.Left = 1;
						if(pt.X >= cnext.Location.X)
						{
							pt = cnext.Location;
							min_index = j;
						}
					}
					else if(IsVerticalSite)
					{
						if(cnext.Top < 1)
							cnext.Top = 1;
						if(pt.Y >= cnext.Location.Y)
						{
							pt = cnext.Location;
							min_index = j;
						}
					}
				}
				if(min_index >= 0)
				{
					object obj = ctrls[i];
					ctrls[i] = ctrls[min_index];
					ctrls[min_index] = obj;
				}
			}

			// Each bar after the first is pushed forward so that it does not start before the bar
			// ahead of it. For example, if the first bar's Right is 100 and the second bar's Left
			// is 90, the second bar moves to 100; later bars start at least one pixel past their
			// predecessor's Right.
			if(DockedControl == null)  // Resort all controls
			{
				int checkmin_x = (ctrls[0] as Control).Right;
				int checkmin_y = (ctrls[0] as Control).Bottom;
				for(int i = 1; i < ctrls.Count; ++i)
				{
					Control cnext = ctrls[i] as Control;
					if(IsHorizontalSite)
					{
						if(cnext.Left < checkmin_x)
							cnext.Left = checkmin_x;
						checkmin_x = cnext.Right + 1;
					}
					else if(IsVerticalSite)
					{
						if(cnext.Top < checkmin_y)
							cnext.Top = checkmin_y;
						checkmin_y = cnext.Bottom + 1;
					}
                }
			}
			else	// don't sort all controls, try to sort the first part untill the bigger control
						// and all the rest - begining from the bigger control.
			{
				// If the docked bar is not in this row, the row keeps its sorted order without any
				// overlap adjustment.
				int indOfDocked = ctrls.IndexOf(DockedControl);
				if(indOfDocked < 0)
					return;
				
				if(ctrls.Count == 1)
				{
					if(IsHorizontalSite)
					{
						if((ctrls[0] as Control).Left < 1)
							(ctrls[0] as Control).Left = 1;
					}
					else if(IsVerticalSite)
					{
						if((ctrls[0] as Control).Top < 1)
							(ctrls[0] as Control).Top = 1;
                    }
				}
				else
				{
					// min_x and min_y add up the gaps, less one pixel each, in front of every bar
					// before the docked one, which is the free space ahead of it. For example,
					// bars at 1..100 and 150..250 ahead of the docked bar give 0 + 49 = 49.
					int min_x = 0;
					int min_y = 0;
					int old_x_right = 0;
					int old_y_bottom = 0;
					for(int j = 0; j < indOfDocked; ++j)
					{
		                
						Control cj = ctrls[j] as Control;
						if(IsHorizontalSite)
						{
							min_x += cj.Left - old_x_right - 1;
							old_x_right = cj.Right;
						}
						else if(IsVerticalSite)
						{
							min_y += cj.Top - old_y_bottom - 1;
							old_y_bottom = cj.Bottom;
						}
					}

					///////////
					/// THE FIRST PART
					if(indOfDocked > 0)
					{
						if(IsHorizontalSite)
						{
							// If that free space covers the overlap between the preceding bar's
							// Right and the docked bar's Left, the preceding bars are pushed back
							// from right to left, each ending one pixel before the next. Otherwise
							// they cannot all fit ahead of it, so bars 0 through the docked one
							// are packed from 1 with one-pixel gaps, which also moves the docked
							// bar.
							if(min_x >= (ctrls[indOfDocked - 1] as Control).Right - DockedControl.Left)
							{
								min_x = DockedControl.Left;
								min_y = DockedControl.Bottom;
								for(int j = indOfDocked - 1; j >= 0; --j)
								{
									Control cfirst = ctrls[j] as Control;
									if(cfirst.Right > min_x)
										cfirst.Left = min_x - cfirst.Width - 1;
									min_x = cfirst.Left;
								}
							}
							else
							{
								min_x = 1;
								for(int j = 0; j <= indOfDocked; ++j)
								{
									Control cfirst = ctrls[j] as Control;
									cfirst.Left = min_x;
									min_x = cfirst.Right + 1;
                                }
							}
						}
						else if(IsVerticalSite)
						{
							// Vertical counterpart of the first part, comparing Top and Bottom
							// instead of Left and Right.
							if(min_y >= (ctrls[indOfDocked - 1] as Control).Bottom - DockedControl.Top)
							{
								min_x = DockedControl.Left;
								min_y = DockedControl.Top;
								for(int j = indOfDocked - 1; j >= 0; --j)
								{
									Control cfirst = ctrls[j] as Control;
									if(cfirst.Bottom > min_y)
										cfirst.Top = min_y - cfirst.Height - 1;
									min_y = cfirst.Top;
								}
							}
							else
							{
								min_y = 1;
								for(int j = 0; j <= indOfDocked; ++j)
								{
									Control cfirst = ctrls[j] as Control;
									cfirst.Top = min_y;
									min_y = cfirst.Bottom + 1;
								}
							}
                        }

					}
					//// END OF FIRST PART

					//////
					/// THE SECOND PART
					min_x = DockedControl.Right + 1;
					min_y =	DockedControl.Bottom;
					// Bars after the docked one are pushed forward so none overlaps its
					// predecessor. On vertical sites the first of them may start at the docked
					// bar's Bottom without a gap.
					for(int j = indOfDocked + 1; j < ctrls.Count; ++j)
					{
						Control cnext = ctrls[j] as Control;
						if(IsHorizontalSite)
						{
							if(cnext.Left < min_x)
								cnext.Left = min_x;
							min_x = cnext.Right + 1;
						}
						else if(IsVerticalSite)
						{
							if(cnext.Top < min_y)
								cnext.Top = min_y;
							min_y = cnext.Bottom + 1;
						}
					}
					// END OF SECOND PART
					/////////
				}
			}
		}

		/// <summary>
		/// Removes empty rows, then sorts each row and gives all its bars the same across-axis
		/// start. Each next row begins one pixel past the current row's far edge: for example, bars
		/// 26 high at Top 1 end at 27, so the next row starts at 28. ctrl is passed on as the
		/// docked bar. The else branch also handles sites that are not edges.
		/// </summary>
		public void ResortControls(Control ctrl)
		{
			// 1 pixel space between each bar 

			// delete unnecessary rows
			int space = 1;

			int px_pos = space;
			int py_pos = space;

			// Iterates backward so that RemoveAt does not shift rows that are still to be checked.
			for(int row = _RowBarsList.Count - 1; row >= 0; --row)
			{
				if(((_RowBarsList[row]) as ArrayList).Count == 0)
					_RowBarsList.RemoveAt(row);
			}

			if(IsHorizontalSite)
			{
				for(int i = 0; i < _RowBarsList.Count; ++i)
				{
					SortControlsInRowByLocation(i, false, ctrl);

					ArrayList rowsarr = _RowBarsList[i] as ArrayList;
					for(int j = 0; j < rowsarr.Count; ++j)
					{
						(rowsarr[j] as Control).Top = py_pos;
					}
					py_pos = GetRowBottomRightPoint(i).Y + space;
				}
			}
			else
			{
				for(int i = 0; i < _RowBarsList.Count; ++i)
				{
					SortControlsInRowByLocation(i, false, ctrl);

					ArrayList rowsarr = _RowBarsList[i] as ArrayList;
					for(int j = 0; j < rowsarr.Count; ++j)
					{
						(rowsarr[j] as Control).Left = px_pos;
					}
					px_pos = GetRowBottomRightPoint(i).X + space;
				}
			}
		}

     	
		/// <summary>
		/// A bar is added only if it has no parent form and no parent; a bar hosted elsewhere is
		/// left alone, but the panel is still resized. The bar goes into the best-fitting row, or
		/// into a new row at the far end when none fits. The mouse handlers attached here drive
		/// dragging, and DoUndock detaches them.
		/// </summary>
		public virtual void DoDock(DockedControl ctrl, int pos_in_row)
		{	
			if(ctrl == null)
				return;
			if(ctrl.ParentForm == null && ctrl.Parent == null)
			{
				this.Controls.Add(ctrl);
				ctrl.HasBeenDocked(true, this.DockSite);
				ctrl.Visible = true;

				int row = GetBestRowToDock(ctrl);
				if(row >=0)
				{
					DockToRow(row, pos_in_row, ctrl);
				}
				else
				{
					_RowBarsList.Add(new ArrayList());
					DockToRow(_RowBarsList.Count - 1, pos_in_row, ctrl);
				}

				ctrl.MouseMove += new MouseEventHandler(ctrl_MouseMove);
				ctrl.MouseDown += new MouseEventHandler(ctrl_MouseDown);
				ctrl.MouseUp += new MouseEventHandler(ctrl_MouseUp);
				// A bar that grows after docking (buttons added later) re-lays the rows and the panel.
				ctrl.ClientSizeChanged += new EventHandler(DockedBar_SizeChanged);
			}
			// Runs in both cases and throws unless DockSite is an edge.
			DockPanel_DockChanged(null, null);
		}

		private void DockedBar_SizeChanged(object sender, EventArgs e)
		{
			// Passing null reflows every row without anchoring any bar.
			ResortControls(null);
			DockPanel_DockChanged(null, null);
		}

		/// <summary>
		/// Returns -1 for a control that is not docked in this panel.
		/// </summary>
		protected int GetRowByControl(System.Windows.Forms.Control ctrl)
		{
			for(int i = 0; i < _RowBarsList.Count; ++i)
				if((_RowBarsList[i] as ArrayList).Contains(ctrl))
					return i;
			return -1;
		}

		/// <summary>
		/// Does nothing for a bar that is not in any row. Otherwise it takes the bar out of
		/// Controls and out of its row, drops the row if it is now empty, and detaches the four
		/// handlers. A new delegate for the same instance method matches the one that was added. It
		/// then reflows the rows and resizes the panel.
		/// </summary>
		public virtual void DoUndock(Control ctrl)
		{
			int row = GetRowByControl(ctrl);
			if(row >= 0)
			{
				this.Controls.Remove(ctrl);
				(_RowBarsList[row] as ArrayList).Remove(ctrl);
				if((_RowBarsList[row] as ArrayList).Count == 0)
					_RowBarsList.RemoveAt(row);

				ctrl.MouseMove -= new MouseEventHandler(ctrl_MouseMove);
				ctrl.MouseDown -= new MouseEventHandler(ctrl_MouseDown);
				ctrl.MouseUp -= new MouseEventHandler(ctrl_MouseUp);
				ctrl.ClientSizeChanged -= new EventHandler(DockedBar_SizeChanged);
				ResortControls(null);
				DockPanel_DockChanged(null, null);
            }
		}

     	#region = Messages 

		protected override void  OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Draws a gray frame around the client area before the base painting.
			g.DrawRectangle(new Pen(Color.Gray), this.ClientRectangle);
			base.OnPaint (e);
		}

		#region = Mouse Messages

		protected override void  OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected override void  OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Control tmpControl = this.GetChildAtPoint(new Point(e.X, e.Y));
			base.OnMouseMove(e);
		}   

		protected override void  OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		#endregion


		#endregion


		#region = CaptionMenu

		/// <summary>
		/// pt is in the bar's own coordinates, because it comes from the bar's mouse events, while
		/// the bound across the row uses the panel's size. For example, on a horizontal site with
		/// panel height 53, a press at (4,12) is in the drag zone and a press at (12,12) gives
		/// None.
		/// </summary>
		protected DockPanel.enmHitPosition HitTest(System.Drawing.Point pt)
		{
			//	DOCK MENU TOP
			if (IsHorizontalSite)
			{
				if(pt.X < BorderSize && pt.Y > 0 && pt.Y < this.Height)
					return enmHitPosition.CaptionDragZone; 
			}
			//	DOCK MENU LEFT
			else if(IsVerticalSite)
			{
				if(pt.Y < BorderSize && pt.X > 0 && pt.X < this.Width)
					return enmHitPosition.CaptionDragZone; 
			}

			return enmHitPosition.None; 
		}

		#endregion


		#region = Control Dragging, Resizing

		/// <summary>
		/// Without an active drag this only switches the cursor over the drag zone. During a drag
		/// it moves the bar with the pointer, keeping the grab offset, and undocks the bar once the
		/// pointer leaves the panel across the docking axis.
		/// </summary>
		private void ctrl_MouseMove(object sender, MouseEventArgs e)
		{
			DockedControl ctrl = sender as DockedControl;

			if(DragOperation == DockPanel.enmDragOperation.Caption)
			{
				Point pp = this.PointToClient(ctrl.PointToScreen(new Point(e.X, e.Y)));
				int new_y = pp.Y - WndPt.Y;
				int new_x = pp.X - WndPt.X;

				if(IsHorizontalSite)
				{		
					// When the bar's far edge pokes past the content but by less than one bar
					// length, the panel grows to that edge plus one, so a prospective new row
					// shows. The bar's position is then clamped between 0 and the content's far
					// edge, and kept within the panel along the row.
					if(ctrl.Bottom > FullDockSize.Height && 
						ctrl.Bottom < FullDockSize.Height + ctrl.Height)
						this.Height = ctrl.Bottom + 1;

					if(new_y > FullDockSize.Height)
						new_y = FullDockSize.Height;
					if(new_y < 0)
						new_y = 0;
					if(new_x < 0)
						new_x = 0;
					if(new_x + ctrl.Width > this.Right)
						new_x = this.Right - ctrl.Width;
				
					ctrl.Left = new_x;
					ctrl.Top = new_y;
				}
				else if(IsVerticalSite)
				{
					if(ctrl.Right > FullDockSize.Width && 
						ctrl.Right < FullDockSize.Width + ctrl.Width)
						this.Width = ctrl.Right + 1;

					if(new_x > FullDockSize.Width)
						new_x = FullDockSize.Width;
					if(new_x < 0)
						new_x = 0;

					ctrl.Left = new_x;

					if(new_y < 0)
						new_y = 0;
					if(new_y + ctrl.Height > this.ClientRectangle.Bottom)
						new_y = this.ClientRectangle.Bottom - ctrl.Height;

					ctrl.Top = new_y;
				}
			
			
				ctrl.Cursor = Cursors.SizeAll;
			
				pp = this.PointToClient(ctrl.PointToScreen(new Point(e.X, e.Y)));
				// The bar is undocked only when the pointer leaves the client area across the
				// docking axis, above or below on Top and Bottom sites, or left or right on Left
				// and Right sites. Running past the end along the row does not undock it.
				if(!this.ClientRectangle.Contains(pp) &&
					(DockSite == enmDockSite.Bottom && 
					(pp.Y > this.ClientRectangle.Bottom || 
					 pp.Y < this.ClientRectangle.Top) 
					 ||
				     DockSite == enmDockSite.Top && 
					(pp.Y > this.ClientRectangle.Bottom || 
					 pp.Y < this.ClientRectangle.Top) )
					 ||
					(DockSite == enmDockSite.Right && 
					(pp.X > this.ClientRectangle.Right || 
					 pp.X < this.ClientRectangle.Left) 
					 ||
					 DockSite == enmDockSite.Left && 
					(pp.X > this.ClientRectangle.Right || 
					 pp.X < this.ClientRectangle.Left))
					)
				{	
					/// UNDOCK THE CONTROL

					Point ptScreen = ctrl.PointToScreen(new Point(e.X, e.Y));

					// The bar is undocked first, so it leaves this panel's rows and handlers
					// before it is moved into the floating container.
					DoUndock(ctrl);

					DockedFloatLayoutFormContainer frm_tmp = 
						new DockedFloatLayoutFormContainer(Ref2DockManager);

					frm_tmp.Owner = _Owner;

					frm_tmp.StartPosition = FormStartPosition.Manual;
					ctrl.AutoSize = false;

					// The container is placed 15 pixels up and left of the pointer, with the bar's
					// width and zero height. Capture is released before the bar is reparented, and
					// the drag is then handed to the container.
					frm_tmp.Left = ptScreen.X - 15;
					frm_tmp.Top = ptScreen.Y - 15;

					frm_tmp.Width = ctrl.Width;
					frm_tmp.Height = 0;

					frm_tmp.Visible = true;
					ctrl.Capture = false;
					frm_tmp.Controls.Add(ctrl);
					ctrl.HasBeenDocked(false, enmDockSite.Float);

					frm_tmp.ContinueDraggingAfterUndock();
					ctrl.Cursor = Cursors.Arrow;
					// The drag state is reset here, because this panel no longer handles events
					// from the bar.
					this.FullDockSize = new System.Drawing.Size(0,0);
					_DraggedControl = null;
					DragOperation = enmDragOperation.None;
					this.HitPosition = enmHitPosition.None;
					ResortControls(null);
					DockPanel_DockChanged(null, null);

				}
			}
			else if(HitTest(new Point(e.X, e.Y)) == enmHitPosition.CaptionDragZone)
				ctrl.Cursor = Cursors.SizeAll;
			else
				ctrl.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Left button only. It records the grab offset and starts a drag only when the press lands
		/// in the drag zone. BringToFront makes the bar draw above its neighbours while it moves.
		/// </summary>
		private void ctrl_MouseDown(object sender, MouseEventArgs e)
		{		
			if(e.Button == MouseButtons.Left)
			{
				DragOperation = enmDragOperation.None;

				Point pt1 = this.PointToScreen(new Point( this.ClientRectangle.Left, this.ClientRectangle.Top));
				Point pt2 = this.PointToScreen(new Point( this.ClientRectangle.Right, this.ClientRectangle.Bottom)); 
				Rectangle rect1 = new Rectangle( pt1.X, pt1.Y, pt2.X - pt1.X,  pt2.Y - pt1.Y);

				WndPt = new Point(e.X, e.Y);
				HitPosition = HitTest(new Point(e.X, e.Y));

				Control ctl = sender as Control;

				if(HitPosition == enmHitPosition.CaptionDragZone)
				{
					DragOperation = enmDragOperation.Caption;
					MDIClientPt = this.PointToClient(ctl.PointToScreen(new Point(e.X, e.Y)));
					ctl.Capture = true;
					ctl.Cursor = Cursors.SizeAll;

					// This runs before _DraggedControl is assigned, so it measures the row's
					// actual extent instead of returning the previous snapshot.
					_szDraggedRowBottomRight = GetRowBottomRightPoint(GetRowByControl(ctl));
					_DraggedControl = ctl;

					if (GetRowByControl(ctl) >= 0)
						FullDockSize = CalcTotalDockSize();
				}

				ctl.BringToFront();
			}
		}

		/// <summary>
		/// Left button only. After a drag, the release point chooses a row. If the bar may join
		/// another row, it is moved there at the pointer position; if it stays in its own row, only
		/// the reflow below runs. If it may not join, a new row is inserted at that index and the
		/// bar is docked into it.
		/// </summary>
		private void ctrl_MouseUp(object sender, MouseEventArgs e)
		{	
			if(e.Button == MouseButtons.Left)
			{
				Control ctrl = sender as Control;
				ctrl.Cursor = Cursors.Arrow;
				this.FullDockSize = new System.Drawing.Size(0,0);

				if(DragOperation == enmDragOperation.Caption)
				{
					/// DOCK THE CONTROL

					MDIClientPt = ctrl.PointToScreen(new Point(e.X, e.Y));
					MDIClientPt = this.PointToClient(MDIClientPt);
 
					int oldRow = GetRowByControl(ctrl);
					int newRow = GetRowByPos(new Point(MDIClientPt.X, MDIClientPt.Y));
					if(CanDockToRow(ctrl, newRow))
					{
						if(oldRow >= 0)
						{
							if(oldRow != newRow)
							{
                                (_RowBarsList[oldRow] as ArrayList).Remove(ctrl);
								ResortControls(ctrl);
								DockToPos(new Point(MDIClientPt.X, MDIClientPt.Y), ctrl);
							}
						}
					}
					else
					{
						if(ctrl is DockedControl)
						{
							(_RowBarsList[oldRow] as ArrayList).Remove(ctrl);
							// The insert shifts the existing rows outward, so the new row takes
							// the index under the pointer. A DockedMenu always starts at position
							// 0.
							_RowBarsList.Insert(newRow,new ArrayList());
							int pos = 0;
							if((ctrl as DockedControl).IsHorizontalSite)
								pos = MDIClientPt.X;
							else
								pos = MDIClientPt.Y;
							if(ctrl is DockedMenu)
								pos = 0;
							DockToRow(newRow, pos, ctrl);
							ResortControls(ctrl);
						}
					}


					// Cleared before the reflow, so the dragged bar's row is measured from its
					// real bounds again.
					_DraggedControl = null;
					ResortControls(ctrl);
					DockPanel_DockChanged(null, null);
				}

				// Runs for every left release, whether or not a drag took place, resetting the
				// drag state and reflowing and resizing the panel again.
				_DraggedControl = null;
				DragOperation = enmDragOperation.None;
				ctrl.Capture = false;
				HitPosition = enmHitPosition.None;
				ResortControls(null);
				DockPanel_DockChanged(null, null);
            }
		}

		#endregion
	}
}
