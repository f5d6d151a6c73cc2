/*
 * Read-only view over a kernel Decision. Every property reads through to the decision on each
 * access, and ToString gives the plate text.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Recar2.Algorithms;
using Mallenom.Verify;

namespace Recar2
{
	[ComVisible(false)]
	public class PlateNumber
	{
        protected readonly Decision _decision;

        public string Text
		{
            get { return _decision.Plate.Number; }
        }

		public string NumberType
		{
            // The stencil value's ToString text.
            get { return _decision.Plate.Stencil.ToString(); }
        }

	    public Rectangle Zone
	    {
            get { return _decision.PlateZone; }
	    }

	    public DateTime BestFrameTimeStamp
	    {
            get { return _decision.BestFrame.TimeStamp; }
	    }

	    public double Reliability
        {
            get { return _decision.Estimate; }
        }

        /// <summary>
        /// Internal, so only this assembly creates instances, as ImageCore does for each kernel
        /// decision.
        /// </summary>
        internal PlateNumber(Decision decision)
	    {
            Argument.IsNotNull(decision, "decision");    

            _decision = decision;
        }

		public override string ToString()
		{
			return Text;
		}

	}
}
