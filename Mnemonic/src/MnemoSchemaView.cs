/*
 * A double-buffered view control that, once created, sets its parent frame's title to the
 * localized view name and gives the base class a fixed file name.
 */
namespace Mnemonic
{
    using DalreVia;
    using MnemonicView;
    using System.Drawing;
    using System.Windows.Forms;

    public class MnemoSchemaView : MnemonicView
    {
        public MnemoSchemaView()
        {
            // 558 by 338 pixels in decimal.
            this.ClientSize = new Size(0x22e, 0x152);
            this.DoubleBuffered = true;
            this.Name = "";
            this.Text = "";
            this.Visible = true;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // This cast throws if the parent is not a CChildFrame.
            CChildFrame parent = (CChildFrame)base.Parent;
            CMXView view = new CMXView();
            // A new descriptor is built only to read its localized name.
            parent.Text = view.GetName();
        }

        protected override string MnemonicName
        {
            get
            {
                return "mnemonic.m2d";
            }
        }
    }
}
