using System.Windows.Forms;

using GarraLio;

namespace ClockBar
{
    public partial class ClockBarInstance
    {
        private DockedControl _toolStrip;
        private Label _ClockItem;
        private Timer _SecondTimer;
    }
}
