using System.Drawing;

namespace NormeVia
{
    /// <summary>
    /// A point in logical (canvas) coordinates. It is a value type, so copies made by callers do
    /// not follow later changes. It converts to PointF implicitly, but not to Point.
    /// </summary>
    public struct LogicalPoint
    {
        private float _X;
        private float _Y;

        public LogicalPoint(float x, float y)
        {
            _X = x;
            _Y = y;
        }

        public float X
        {
            get { return _X; }
            set { _X = value; }
        }

        public float Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        public static implicit operator PointF(LogicalPoint p)
        {
            return new PointF(p._X, p._Y);
        }

        public override string ToString()
        {
            return "{X=" + _X.ToString() + ",Y=" + _Y.ToString() + "}";
        }
    }
}
