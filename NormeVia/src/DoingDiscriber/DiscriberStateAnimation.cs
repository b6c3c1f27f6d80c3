/*
 * A scrolling panel that shows frames as a vertical column of thumbnails, each with an X button
 * that removes it and a > button that drops it back to the graphics manager. Three parallel lists
 * hold the picture box and the two buttons, and position i in all three is the same frame. A
 * button click removes that frame's controls and then raises RemoveObject or DropDownObject with
 * its former index. InsertImage and RemoveImage change the column without events, for callers that
 * update their model themselves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace NormeVia.DoingDiscriber
{
    public partial class DiscriberStateAnimation : Panel
    {
        private List<PictureBox> _ImgList = new List<PictureBox>(); //список pictureBox'ов для каждой картинки
        private List<Button> _RemoveBtnList = new List<Button>();   //список соответствующих кнопок "удалить"
        private List<Button> _DropDownToGraphManagerList = new List<Button>();//кнопки "сбросить в графический менеджер"
        /// <summary>
        /// Only the height is read; with the 5 px gap it sets the 155 px row pitch.
        /// </summary>
        private Size _picSize = new Size(90, 150);
        public delegate void RemoveObjectDelegate(int index);
        public event RemoveObjectDelegate RemoveObject = null;
        private void FireRemoveObject(int index)
        {
            if (RemoveObject != null) RemoveObject(index);
        }
        public delegate void DropDownObjectDelegate(int index);
        public event DropDownObjectDelegate DropDownObject = null;
        private void FireDropDownObject(int index)
        {
            if (DropDownObject != null) DropDownObject(index);
        }
        public DiscriberStateAnimation()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
            this.AutoScroll = true;
        }
        /// <summary>
        /// Each row is appended last in all three lists, and both buttons share OnButtonClick,
        /// which tells them apart by which list holds them.
        /// </summary>
        public void AddImage(Image img)
        {
            PictureBox pb = new PictureBox();
            this.Controls.Add(pb);
            pb.Image = img;
            pb.SizeMode = PictureBoxSizeMode.Zoom;
            _ImgList.Add(pb);
            pb.BorderStyle = BorderStyle.FixedSingle;
            //пишем соответствующие кнопки "удалить"
            Button btnToRemove = new Button();
            btnToRemove.Text = "X";
            btnToRemove.Visible = true;
            btnToRemove.Click += new EventHandler(OnButtonClick);
            _RemoveBtnList.Add(btnToRemove);
            this.Controls.Add(btnToRemove);
            Button btnToDropDown = new Button();
            btnToDropDown.Text = ">";
            btnToDropDown.Visible = true;
            btnToDropDown.Click += new EventHandler(OnButtonClick);
            _DropDownToGraphManagerList.Add(btnToDropDown);
            this.Controls.Add(btnToDropDown);
            UpdateControls();
        }
        /// <summary>
        /// Puts a picture at index, moving the ones from there down.
        /// </summary>
        public void InsertImage(int index, Image img)
        {
            // Appends first, then moves the new entry from the end to index in each list:
            // inserting at 0 into three frames shifts the old ones to 1 to 3. Layout follows the
            // lists, so the order in Controls does not matter.
            AddImage(img);
            int last = _ImgList.Count - 1;
            PictureBox pb = _ImgList[last]; _ImgList.RemoveAt(last); _ImgList.Insert(index, pb);
            Button b = _RemoveBtnList[last]; _RemoveBtnList.RemoveAt(last); _RemoveBtnList.Insert(index, b);
            b = _DropDownToGraphManagerList[last]; _DropDownToGraphManagerList.RemoveAt(last); _DropDownToGraphManagerList.Insert(index, b);
            UpdateControls();
        }
        /// <summary>
        /// Takes the picture at index away without raising an event.
        /// </summary>
        public void RemoveImage(int index)
        {
            // Disposing each control also removes it from this panel's Controls; the lists then
            // shrink at the same index to stay aligned.
            _ImgList[index].Dispose();
            _RemoveBtnList[index].Dispose();
            _DropDownToGraphManagerList[index].Dispose();
            _RemoveBtnList.RemoveAt(index);
            _DropDownToGraphManagerList.RemoveAt(index);
            _ImgList.RemoveAt(index);
            UpdateControls();
        }
        /// <summary>
        /// A sender found in neither list is ignored. The index is taken before removal and the
        /// event fires after relayout, so listeners get the frame's former position and see the
        /// column already shortened.
        /// </summary>
        void OnButtonClick(object sender, EventArgs ea)
        {
            byte buttontype = 0;
            if (_RemoveBtnList.Contains(sender as Button)) buttontype = 1;
            else if (_DropDownToGraphManagerList.Contains(sender as Button)) buttontype = 2;
            else return;
            int index = -1;
            if (buttontype == 1) index = _RemoveBtnList.IndexOf(sender as Button);
            else if (buttontype == 2) index = _DropDownToGraphManagerList.IndexOf(sender as Button);
            _ImgList[index].Dispose();
            _RemoveBtnList[index].Dispose();
            _DropDownToGraphManagerList[index].Dispose();
            _RemoveBtnList.RemoveAt(index);
            _DropDownToGraphManagerList.RemoveAt(index);
            _ImgList.RemoveAt(index);
            UpdateControls();
            if (buttontype == 1) FireRemoveObject(index);
            else if (buttontype == 2) FireDropDownObject(index);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateControls();
        }
        /// <summary>
        /// Row i has its picture at top 5 + i*155, the X button at 20 + i*155 and the &gt; button 5
        /// px below it, both 25 px from the right; a 200 px wide panel gives pictures 200 - 20 - 10
        /// - 20 - 5 = 145 px wide.
        /// </summary>
        private void UpdateControls()
        {
            for (int i = 0; i < this._RemoveBtnList.Count; i++)
            {
                this._RemoveBtnList[i].Width = 20;
                this._RemoveBtnList[i].Height = 20;
                this._RemoveBtnList[i].Left = this.ClientSize.Width - this._RemoveBtnList[i].Width - 5;
                this._RemoveBtnList[i].Top = 20 + i * (_picSize.Height + 5);
                this._DropDownToGraphManagerList[i].Width = 20;
                this._DropDownToGraphManagerList[i].Height = 20;
                this._DropDownToGraphManagerList[i].Left = this.ClientSize.Width - this._DropDownToGraphManagerList[i].Width - 5;
                this._DropDownToGraphManagerList[i].Top = this._RemoveBtnList[i].Bottom + 5;
                this._ImgList[i].Left = 20;
                this._ImgList[i].Top = 5 + i * (_picSize.Height + 5);
                this._ImgList[i].Width = this.ClientSize.Width - this._ImgList[i].Left-10-this._RemoveBtnList[i].Width-5;
                this._ImgList[i].Height = _picSize.Height;
            }
        }
    }
}
