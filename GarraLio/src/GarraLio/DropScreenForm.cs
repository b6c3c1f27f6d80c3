/*
 * A form whose border is fixed to a single, non-resizable line.
 */
using GarraLio;
using System.Windows.Forms;

namespace GarraLio
{
    public class DropScreenForm : Form
    {
        public DropScreenForm()
        {
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
    }
}
