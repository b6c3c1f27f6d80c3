using System.Collections.Generic;
using System.Drawing;

namespace NormeVia
{
    /// <summary>
    /// Keeps reference points under names, so a mouse gesture can measure how far the pointer
    /// went from where it started.
    /// </summary>
    public class CoordinateChangeDetector
    {
        private Dictionary<string, PointF> _Movements = new Dictionary<string, PointF>();

        public bool IsMovementPresent(string key)
        {
            return _Movements.ContainsKey(key);
        }

        /// <summary>
        /// Stores pt as the reference point of key, replacing an earlier one.
        /// </summary>
        public void FreezeMovement(string key, PointF pt)
        {
            _Movements[key] = pt;
        }

        public void RemoveMovement(string key)
        {
            _Movements.Remove(key);
        }

        /// <summary>
        /// The stored reference point; an unknown key gives the origin.
        /// </summary>
        public PointF GetMovement(string key)
        {
            PointF pt;
            _Movements.TryGetValue(key, out pt);
            return pt;
        }

        /// <summary>
        /// How far current lies from the stored reference point of key.
        /// </summary>
        public SizeF GetMovementDelta(string key, PointF current)
        {
            PointF pt = GetMovement(key);
            return new SizeF(current.X - pt.X, current.Y - pt.Y);
        }

        /// <summary>
        /// True once current differs from the stored reference point of key.
        /// </summary>
        public bool CheckMovement(string key, PointF current)
        {
            if (!IsMovementPresent(key))
                return false;
            return GetMovement(key) != current;
        }
    }
}
