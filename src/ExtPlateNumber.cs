using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Recar2.Algorithms;

namespace Recar2
{
    /// <summary>
    /// Представляет информацию о распознанном номере.
    /// </summary>
    [ComVisible(false)]
    public sealed class ExtPlateNumber : PlateNumber
    {
        /// <summary>
        /// Направление движения транспортного средства.
        /// </summary>
        public MovementDirection MovementDirection
        {
            // Read from the decision this number was built from, so it stays in step with the base
            // class data.
            get { return this._decision.MovementDirection; }
        }

        /// <summary>
        /// Временные метки кадров, в которых встречалось распознанное значение номера.
        /// </summary>
        public IEnumerable<DateTime> FramesTimeStamps
        {
            // Lazily projected on each enumeration; the order follows the decision's frame list.
            get { return this._decision.Frames.Select(f => f.TimeStamp); }
        }

        internal ExtPlateNumber(Decision decision)
            : base(decision)
        {
        }

        /// <summary>
        /// Internal only, so the frame type does not leak into the public surface of the number.
        /// </summary>
        internal IFrameInfo BestFrame
        {
            get { return this._decision.BestFrame; }
        }
    }
}
