using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// Form that makes the protected SetStyle callable from outside (the hover label of the
    /// brush editor). Its users hide and show it through Opacity; where the window system draws
    /// no transparency, an opacity of 0 keeps the form hidden.
    /// </summary>
    public class PictureForm : Form
    {
        private double _Opacity = 1.0;

        public PictureForm()
        {
        }
        public void DoSetStyle(ControlStyles cs, bool b)
        {
            SetStyle(cs, b);
        }

        public new double Opacity
        {
            get { return _Opacity; }
            set
            {
                _Opacity = value;
                base.Opacity = value;
                Visible = value > 0;
            }
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value && _Opacity > 0);
        }
    }
}
