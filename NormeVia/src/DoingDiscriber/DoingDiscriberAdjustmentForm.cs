/*
 * Shows the states of the active discriber as row panels stacked 380 pixels apart in a scrolling
 * panel, above a 40-pixel strip of buttons. The constructor keeps the graph manager and a pending
 * graphic, then builds one row per existing state. Add State moves the pending graphic from the
 * manager into a new state. Row events select or delete a state and then repaint the manager's
 * parent. Row i and DiscribersState[i] must stay in the same order, because the handlers match
 * them by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia.DoingDiscriber
{
    public class DoingDiscriberAdjustmentForm : Form
    {
        private Button OkBtn;
        private Button CancelBtn;
        private Button AddStateBtn;

        /// <summary>
        /// Static, so the pending graphic is shared by every instance of the form. Each constructor
        /// with arguments replaces it, and a successful Add State sets it back to null.
        /// </summary>
        private static CGraphicObject _addedObject = null;
        public static CGraphicObject AddedObject
        {
            get
            {
                return _addedObject;
            }
        }
        private Panel _MainControlLayer = new Panel();
        /// <summary>
        /// Kept in the same order and count as the active discriber's DiscribersState, so an index
        /// picks the same state in both lists.
        /// </summary>
        private List<DiscriberAdjustmentRowPanel> _DiscribersRows = new List<DiscriberAdjustmentRowPanel>();

        CGraphObjectsManager _ref2GraphManager = null;

        private IContainer components = null;
           
        public DoingDiscriberAdjustmentForm()
        {
            InitializeComponent();
        }
        public DoingDiscriberAdjustmentForm(CGraphObjectsManager ref2Manager,CGraphicObject grObj)
        {
            InitializeComponent();

            _addedObject = grObj;
            _ref2GraphManager = ref2Manager;
            _MainControlLayer.BackColor = System.Drawing.Color.RoyalBlue;
            _MainControlLayer.Left = 0;
            _MainControlLayer.Top = 0;
            // Leaves 40 pixels for the buttons. With the designer client height of 446, the panel
            // is 406 high and the buttons sit at 416.
            _MainControlLayer.Width = this.ClientRectangle.Width;
            _MainControlLayer.Height = this.ClientRectangle.Height - 40;
            _MainControlLayer.Visible = true;
            _MainControlLayer.BorderStyle = BorderStyle.FixedSingle;
            _MainControlLayer.AutoScroll = true;
            this.Controls.Add(_MainControlLayer);
            // With no active discriber, no rows are built and the title set in InitializeComponent
            // stays.
            CreateWndByDiscriber(CDoingDiscriber.ActiveDiscriber);
            if (CDoingDiscriber.ActiveDiscriber!=null)
            this.Text = CLanguageSupport._G("DiscriberOfDoing")+CDoingDiscriber.ActiveDiscriber.Text;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
 	        base.OnSizeChanged(e);
            if (_MainControlLayer == null) return;
            UpdateLayout();
        }
        /// <summary>
        /// Stretches each row to the panel's client width minus 15, and places OK, Cancel and Add
        /// State left to right 10 pixels below the panel with 5-pixel gaps.
        /// </summary>
        private void UpdateLayout()
        {
            _MainControlLayer.Width = this.ClientRectangle.Width;
            _MainControlLayer.Height = this.ClientRectangle.Height - 40;
            OkBtn.Top = _MainControlLayer.Bottom + 10;
            OkBtn.Left = 20;

            CancelBtn.Top = _MainControlLayer.Bottom + 10;
            CancelBtn.Left = OkBtn.Right+5;

            AddStateBtn.Left = CancelBtn.Right+5;
            AddStateBtn.Top = _MainControlLayer.Bottom + 10;

            for (int i = 0; i < _DiscribersRows.Count; i++)
            {
                _DiscribersRows[i].Left = 0;
                _DiscribersRows[i].Width = _MainControlLayer.ClientRectangle.Width - 15;
            }

        }
        /// <summary>
        /// Moves the pending graphic out of the graph manager into a new state of the active
        /// discriber; it runs at most once per placed graphic because the field is cleared at the
        /// end. With no active discriber the graphic stays on the canvas.
        /// </summary>
        private void AddStateBtn_Click(object sender, EventArgs e)
        {
            if (_addedObject == null || CDoingDiscriber.ActiveDiscriber == null) return;
            DiscriberState state = new DiscriberState();
            state.GraphicsObjects.Add(_addedObject);
            CDoingDiscriber.ActiveDiscriber.DiscribersState.Add(state);
            // Called after the graphic is put into the state, so it now belongs to the state
            // rather than to the canvas.
            _ref2GraphManager.RemoveObject(_addedObject);
            CDoingDiscriber.ActiveDiscriber.CalcRect();
            // The new state is the last one in the list. Its label number is the row count plus
            // one, so with 2 rows it is labelled 3.
            DiscriberAdjustmentRowPanel stateRow = new DiscriberAdjustmentRowPanel(_ref2GraphManager,CLanguageSupport._G("StateNumber") + (_DiscribersRows.Count + 1).ToString(), CDoingDiscriber.ActiveDiscriber.DiscribersState[CDoingDiscriber.ActiveDiscriber.DiscribersState.Count-1]);
            stateRow.ActivateObject += new DiscriberAdjustmentRowPanel.ActivateDelegate(darp_ActivateObject);
            stateRow.RemoveRow += new DiscriberAdjustmentRowPanel.ActivateDelegate(darp_RemoveRow);
            stateRow.BorderStyle = BorderStyle.FixedSingle;
            stateRow.Visible = true;
            // Each row goes 380 pixels below the previous one, so the third row (count 2) starts
            // at 760.
            stateRow.Top = _DiscribersRows.Count * 380;
            stateRow.Height = 380;
            _DiscribersRows.Add(stateRow);
            _MainControlLayer.Controls.Add(stateRow);
            UpdateLayout();
            _addedObject = null;
        }

        /// <summary>
        /// Finds the state that raised the event, makes its row the active one and records its
        /// index, and makes every other row inactive. If no state matches, all rows become inactive
        /// and ActiveStateIndex keeps its old value.
        /// </summary>
        void darp_ActivateObject(DiscriberState sender)
        {
            CDoingDiscriber discriber = CDoingDiscriber.ActiveDiscriber;
            int searchindex = 0;
            for (searchindex = 0; searchindex < discriber.DiscribersState.Count; searchindex++)
            {
                if (discriber.DiscribersState[searchindex] == sender)
                {
                    CDoingDiscriber.ActiveDiscriber.ActiveStateIndex = searchindex;
                    _DiscribersRows[searchindex].Activate(true);
                }
                else
                   _DiscribersRows[searchindex].Activate(false);
            }
            // Makes the canvas that holds the manager's objects draw again with the new active
            // state.
            _ref2GraphManager.Parent.Invalidate();
        }

        /// <summary>
        /// Takes the state out of the active discriber, gives its frames back to the canvas and
        /// closes the gap in the rows, keeping row i on DiscribersState[i].
        /// </summary>
        void darp_RemoveRow(DiscriberState sender)
        {
            CDoingDiscriber discriber = CDoingDiscriber.ActiveDiscriber;
            int index = discriber.DiscribersState.IndexOf(sender);
            if (index < 0) return;
            discriber.DiscribersState.RemoveAt(index);
            foreach (CGraphicObject go in sender.GraphicsObjects) _ref2GraphManager.AddObject(go);
            // Keeps the active index on the same state. If state 3 is active and state 1 is
            // removed, it becomes 2. Removing the active state clears it to -1.
            if (discriber.ActiveStateIndex == index) discriber.ActiveStateIndex = -1;
            else if (discriber.ActiveStateIndex > index) discriber.ActiveStateIndex--;
            discriber.CalcRect();
            _DiscribersRows[index].Dispose();
            _DiscribersRows.RemoveAt(index);
            for (int i = 0; i < _DiscribersRows.Count; i++)
            {
                // Top is measured from the visible area of the scrolled panel, so
                // AutoScrollPosition.Y (zero or negative) is added. This keeps each row at i times
                // 380 within the content.
                _DiscribersRows[i].Top = i * 380 + _MainControlLayer.AutoScrollPosition.Y;
                // Renumbers the labels so they count from 1 again with no gaps.
                _DiscribersRows[i].SetName(CLanguageSupport._G("StateNumber") + (i + 1).ToString());
            }
            _ref2GraphManager.Parent.Invalidate();
        }

        /// <summary>
        /// Builds one row per existing state in list order and shows the row at ActiveStateIndex as
        /// active. A null discriber leaves the panel empty.
        /// </summary>
        private void CreateWndByDiscriber(CDoingDiscriber discriber)
        {
            if (discriber == null) return;
            for (int i = 0; i < discriber.DiscribersState.Count; i++)
            {
                DiscriberAdjustmentRowPanel stateRow = new DiscriberAdjustmentRowPanel(_ref2GraphManager, CLanguageSupport._G("StateNumber") + (_DiscribersRows.Count + 1).ToString(), discriber.DiscribersState[i]);
                stateRow.ActivateObject += new DiscriberAdjustmentRowPanel.ActivateDelegate(darp_ActivateObject);
                stateRow.RemoveRow += new DiscriberAdjustmentRowPanel.ActivateDelegate(darp_RemoveRow);
                if (discriber.ActiveStateIndex == i)
                    stateRow.Activate(true);
                else
                    stateRow.Activate(false);
                stateRow.BorderStyle = BorderStyle.FixedSingle;
                stateRow.Visible = true;
                stateRow.Top = _DiscribersRows.Count * 380;
                stateRow.Height = 380;
                _DiscribersRows.Add(stateRow);
                _MainControlLayer.Controls.Add(stateRow);
            }
            UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel set DialogResult, so they close a modal form with that result. Add State
        /// is the only button with a Click handler. The positions here are replaced whenever
        /// UpdateLayout runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.AddStateBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // OkBtn
            // 
            this.OkBtn.Location = new System.Drawing.Point(62, 394);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(112, 23);
            this.OkBtn.TabIndex = 0;
            this.OkBtn.Text = CLanguageSupport._G("ApplyText");
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(435, 394);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(112, 23);
            this.CancelBtn.TabIndex = 0;
            this.CancelBtn.Text = CLanguageSupport._G("CancelText");
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // AddStateBtn
            // 
            this.AddStateBtn.Location = new System.Drawing.Point(189, 394);
            this.AddStateBtn.Name = "AddStateBtn";
            this.AddStateBtn.Size = new System.Drawing.Size(198, 23);
            this.AddStateBtn.TabIndex = 0;
            this.AddStateBtn.Text = CLanguageSupport._G("AddState");
            this.AddStateBtn.UseVisualStyleBackColor = true;
            this.AddStateBtn.Click += new System.EventHandler(this.AddStateBtn_Click);
            // 
            // DoingDiscriberAdjustmentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(613, 446);
            this.Controls.Add(this.AddStateBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.Name = "DoingDiscriberAdjustmentForm";
            this.Text = CLanguageSupport._G("DiscriberNameForm");
            this.ResumeLayout(false);
        }
    }
}
