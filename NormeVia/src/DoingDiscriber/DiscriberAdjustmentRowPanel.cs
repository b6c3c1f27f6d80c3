/*
 * A WinForms panel that edits one DiscriberState through a name label, a strip of frame
 * thumbnails, a panel of operation buttons and a scrolling list of MaskResultsControl editors, one
 * per memory section. It keeps the UI lists and the state's lists index-aligned, so thumbnail i
 * stands for GraphicsObjects[i] and mask editor i for MemMapState[i]. Each add or remove changes
 * both sides at the same index. Frame objects move between the graphics manager and the state:
 * adding takes an object out of the manager, dropping one puts it back. Activation and row removal
 * are not handled here but raised as events carrying the state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace NormeVia.DoingDiscriber
{
    public partial class DiscriberAdjustmentRowPanel : Panel
    {
        /// <summary>
        /// Both events use this signature and carry the DiscriberState this row edits.
        /// </summary>
        public delegate void ActivateDelegate(DiscriberState sender);
        public event ActivateDelegate ActivateObject = null;
        private void FireActivateObject(DiscriberState sender)
        {
            if (ActivateObject != null) ActivateObject(sender);
        }
        public event ActivateDelegate RemoveRow = null;
        private Panel _DiscriberNamePanel = new Panel();
        private Label _DiscriberNameLabel = new Label();
        private DiscriberStateAnimation _AnimationPanel = new DiscriberStateAnimation();
        private DiscriberAnimationControlPanel _AnimationControlPanel = new DiscriberAnimationControlPanel();
        private Panel _ResultsEditorPanel = new Panel();
        private List<MaskResultsControl> _MaskControlPanelList = new List<MaskResultsControl>();
        /// <summary>
        /// Only the first entry is read, as the share of width given to the left column: a 600 px
        /// row gets a 198 px column.
        /// </summary>
        private float[] _persent_dislocation = new float[] { 0.33f, 0.33f, 0.33f };
        private CGraphObjectsManager _ref2GraphManager = null;
        private DiscriberState _ref2DiscriberState = null;
        private DiscriberState _old_active = null;
        /// <summary>
        /// Read on each access from the shared AddedObject of DoingDiscriberAdjustmentForm; a null
        /// value leads to the offer of an invisible placeholder below.
        /// </summary>
        public CGraphicObject Need2AddObject { get { return DoingDiscriberAdjustmentForm.AddedObject;} }
        private int _border = 2;
        public DiscriberAdjustmentRowPanel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Thumbnails and mask editors are built in the order of ds.GraphicsObjects and
        /// ds.MemMapState, which sets up the index alignment the handlers rely on.
        /// </summary>
        public DiscriberAdjustmentRowPanel(CGraphObjectsManager ref2Manager, string name, DiscriberState ds)
            : this()
        {
            _ref2GraphManager = ref2Manager;
            _ref2DiscriberState = ds;
            _DiscriberNameLabel.Text = name;
            _DiscriberNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            _DiscriberNameLabel.Dock = DockStyle.Fill;
             _DiscriberNameLabel.Visible = true;
            _DiscriberNamePanel.Visible = true;
            _DiscriberNamePanel.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(_DiscriberNamePanel);
            _DiscriberNamePanel.Controls.Add(_DiscriberNameLabel); 
            _AnimationPanel.Visible = true;
            _AnimationPanel.BorderStyle = BorderStyle.FixedSingle;
            _AnimationPanel.RemoveObject += new DiscriberStateAnimation.RemoveObjectDelegate(_AnimationPanel_RemoveObject);
            _AnimationPanel.DropDownObject += new DiscriberStateAnimation.DropDownObjectDelegate(_AnimationPanel_DropDownObject);
            this.Controls.Add(_AnimationPanel);
            _AnimationControlPanel.Visible = true;
            _AnimationControlPanel.BorderStyle = BorderStyle.FixedSingle;
            _AnimationControlPanel.OperationStarted += new DiscriberAnimationControlPanel.OperationStartedDelegate(_AnimationControlPanel_OperationStarted);
            this.Controls.Add(_AnimationControlPanel); 
            _ResultsEditorPanel.BorderStyle = BorderStyle.FixedSingle;
            _ResultsEditorPanel.Visible = true;
            _ResultsEditorPanel.AutoScroll = true;         
            this.Controls.Add(_ResultsEditorPanel);
            //для группы объектов из ds добавляем соответствующие таким группам картинки в _AnimationPanel
            for (int i = 0; i < ds.GraphicsObjects.Count; i++)
                this._AnimationPanel.AddImage(ds.GraphicsObjects[i].DrawToBitmap());
            //для каждой карты битовых масок и результатов из ds добавляем соответствующие данной установке _MaskControlPanelList 
            for (int ik = 0; ik < ds.MemMapState.Count; ik++)
            {
                MaskResultsControl crMaskWindow = new MaskResultsControl(_ref2GraphManager, ds.MemMapState[ik]);
                crMaskWindow.Visible = true;
                crMaskWindow.BorderStyle = BorderStyle.FixedSingle;
                _ResultsEditorPanel.Controls.Add(crMaskWindow);
                _MaskControlPanelList.Add(crMaskWindow);
                // FillValues loads the existing section into the editor; editors made by "Add
                // state" do not call it.
                _MaskControlPanelList[ik].FillValues();
                crMaskWindow.Remove += new MaskResultsControl.RemoveDelegate(MaskControlPanel_Remove);
            }
            UpdateControls();
       }

        /// <summary>
        /// The index is found before the editor leaves the list, and the section at that same index
        /// leaves MemMapState, which holds only while the two lists stay aligned.
        /// </summary>
        void MaskControlPanel_Remove(object sender)
        {
            (sender as MaskResultsControl).Dispose();
            int index = _MaskControlPanelList.IndexOf(sender as MaskResultsControl); 
            _ref2DiscriberState.MemMapState.RemoveAt(index);
            _MaskControlPanelList.Remove(sender as MaskResultsControl); 
            UpdateControls();
        }

        /// <summary>
        /// The strip has already dropped its thumbnail before raising this, so index is the frame's
        /// former position and still matches GraphicsObjects; the object returns to the manager and
        /// is brought to the front.
        /// </summary>
        void _AnimationPanel_DropDownObject(int index)
        {
            CGraphicObject go = _ref2DiscriberState.GraphicsObjects[index];
            _ref2DiscriberState.GraphicsObjects.RemoveAt(index);
            _ref2GraphManager.AddObject(go);
             _ref2GraphManager.BringToFront(go);
        }

        /// <summary>
        /// Unlike the drop-down case, the object is not given back to the manager.
        /// </summary>
        void _AnimationPanel_RemoveObject(int index)
        {
            _ref2DiscriberState.GraphicsObjects.RemoveAt(index);
        }
        public void AddImage(Image img)
        {
            _AnimationPanel.AddImage(img);
        }
        /// <summary>
        /// Adds only a thumbnail of the object; GraphicsObjects is not changed here.
        /// </summary>
        public void AddImage(CGraphicObject obj)
        {
            this.AddImage(obj.DrawToBitmap());
        }
        /// <summary>
        /// Operation names are compared as literal strings, so they must match the texts the
        /// control panel sends exactly.
        /// </summary>
        void _AnimationControlPanel_OperationStarted(string operation)
        {
            if (operation == "Add state")
            {
                // A new empty section goes last into MemMapState and its editor goes last into the
                // list, keeping both aligned.
                MemMapMaker.SECTIONSTRUCT sectionStruct = new MemMapMaker.SECTIONSTRUCT();
                _ref2DiscriberState.MemMapState.Add(sectionStruct);
                MaskResultsControl crMaskWindow = new MaskResultsControl(_ref2GraphManager, sectionStruct);
                crMaskWindow.Visible = true;
                crMaskWindow.BorderStyle = BorderStyle.FixedSingle;
                _ResultsEditorPanel.Controls.Add(crMaskWindow);
                _MaskControlPanelList.Add(crMaskWindow);
                crMaskWindow.Remove += new MaskResultsControl.RemoveDelegate(MaskControlPanel_Remove);
                UpdateControls();
            }
            else if (operation == "Add object" || operation == "Insert object")
            {
                CGraphicObject need2Add = Need2AddObject; //получаем текущий объект, добавляемый в анимацию
                if (need2Add == null) //если таковой отсутствует, значит требуется создать фиктивный объект (невидимый прямоугольник)
                { if (MessageBox.Show(CLanguageSupport._G("AddEmptyObjectQuest"),CLanguageSupport._G("AddEmptyObject"),MessageBoxButtons.OKCancel) == DialogResult.OK) 
                    {
                        // A 20 by 20 invisible rectangle stands in as a frame; it is added to the
                        // manager so it follows the same path as a pending object, which is taken
                        // out of the manager below.
                        CRectangleObject fictiveObject = new CRectangleObject(_ref2GraphManager, new RectangleF(0,0,20,20));
                        fictiveObject.Visible = false;
                        fictiveObject.CalcRect();
                        need2Add = fictiveObject;
                        _ref2GraphManager.AddObject(need2Add);
                    }
                    else return; }
                // The bitmap is taken before the object leaves the manager, which is the same
                // order used in the constructor.
                // "Insert object" puts the frame first, "Add object" last.
                if (operation == "Insert object")
                {
                    _AnimationPanel.InsertImage(0, need2Add.DrawToBitmap());
                    _ref2DiscriberState.GraphicsObjects.Insert(0, need2Add);
                }
                else
                {
                _AnimationPanel.AddImage(need2Add.DrawToBitmap());
                _ref2DiscriberState.GraphicsObjects.Add(need2Add);
                }
                _ref2GraphManager.RemoveObject(need2Add);
                // Recomputes the bounds of whichever discriminator is active, since its frame set
                // may have just changed.
                if (CDoingDiscriber.ActiveDiscriber != null) CDoingDiscriber.ActiveDiscriber.CalcRect();
            }
            else if (operation == "Activate state")
            {
                // Only raises ActivateObject; this row's highlight changes only when Activate is
                // called.
                this.FireActivateObject(_ref2DiscriberState);
            }
            else if (operation == "Remove object")
            {
                // Drops the last frame, as its own "X" in the frame strip does.
                int last = _ref2DiscriberState.GraphicsObjects.Count - 1;
                if (last < 0) return;
                // RemoveImage raises no strip event, so the model is updated here directly.
                _AnimationPanel.RemoveImage(last);
                _ref2DiscriberState.GraphicsObjects.RemoveAt(last);
            }
            else if (operation == "Remove row")
            {
                // The row does not remove itself; the listener receives the state.
                if (RemoveRow != null) RemoveRow(_ref2DiscriberState);
            }
        }
        public void Activate(bool bActivate)
        {
            // True colours the strip orange, false restores the RoyalBlue set in the designer.
            if (bActivate) _AnimationPanel.BackColor = Color.Orange; else _AnimationPanel.BackColor = Color.RoyalBlue;
        }
        public void SetName(string s)
        {
            _DiscriberNameLabel.Text = s;
            _DiscriberNameLabel.Update();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateControls();
        }
        /// <summary>
        /// Lays out a left column of name panel, strip and button panel, with the mask editors to
        /// the right: at height 300 the name panel spans 2 to 22, the strip starts at 24 and is 300
        /// - 24 - 2 - 30 = 244 high, and the button panel gets 28 px from 270.
        /// </summary>
        private void UpdateControls()
        {
            _DiscriberNamePanel.Left = _DiscriberNameLabel.Left;
            _DiscriberNamePanel.Top = _border;
            _DiscriberNamePanel.Width = (int)(this.ClientRectangle.Width * _persent_dislocation[0]);
            _DiscriberNamePanel.Height = 20;
            _AnimationPanel.Left = 0;
            _AnimationPanel.Top = _DiscriberNamePanel.Bottom + _border;
            _AnimationPanel.Width = _DiscriberNamePanel.Width;
            _AnimationPanel.Height = this.ClientRectangle.Height - _AnimationPanel.Top - _border - 30;
            _AnimationControlPanel.Left = 0;
            _AnimationControlPanel.Top = _AnimationPanel.Bottom + _border;
            _AnimationControlPanel.Width = _DiscriberNamePanel.Width;
            _AnimationControlPanel.Height = this.ClientRectangle.Height - _AnimationControlPanel.Top - _border;
            _ResultsEditorPanel.Left = _AnimationPanel.Right + 5;
            _ResultsEditorPanel.Top = _DiscriberNamePanel.Top;
            _ResultsEditorPanel.Width = this.ClientRectangle.Width - _ResultsEditorPanel.Left - 5;
            // The results panel runs from the top of the name panel down to the bottom of the
            // strip.
            _ResultsEditorPanel.Height = _AnimationPanel.Bottom - _ResultsEditorPanel.Top;
            //индивидуальные настройки для каждой секции битовых состояний
            for (int i = 0; i < this._MaskControlPanelList.Count; i++)
            {
                _MaskControlPanelList[i].Left = 0;
                _MaskControlPanelList[i].Width = this._ResultsEditorPanel.Width-20;
                // Editors stack from the top with 5 px between them, each 20 px narrower than the
                // scrolling panel.
                if (i == 0) _MaskControlPanelList[i].Top = 0;
                else
                    _MaskControlPanelList[i].Top = this._MaskControlPanelList[i-1].Bottom + 5;
                _MaskControlPanelList[i].Update();
            }
        }
    }
}
