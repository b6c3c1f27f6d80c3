/*
 * Exposes UserControl's protected SetStyle publicly through DoSetStyle, letting callers set
 * control style flags.
 */
using System.Windows.Forms;

namespace NormeVia
{
    public class UserCtrl : UserControl
    {
        public UserCtrl()
        {
        }
        public void DoSetStyle(ControlStyles cs, bool b)
        {
            SetStyle(cs, b);
        }
    }

}
