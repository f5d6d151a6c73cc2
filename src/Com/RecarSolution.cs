/*
 * Wraps one recognition event as the COM-visible result object handed to NumberRecognized
 * subscribers. Every property reads through to the stored event arguments when it is called.
 * ImageFileName is the exception: it is fixed at construction.
 */
namespace Recar2.Com
{
    using System;
    using System.Runtime.InteropServices;
    using Mallenom.Imaging;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IRecarSolution))]
    [Guid("131872BE-7B96-423a-9B10-CEFB143B7613")]
    public sealed class RecarSolution : IRecarSolution
    {
        public int CameraId
        {
            get
            {
                return this._eargs.Channel.Id;
            }
        }

        public string Number
        {
            get
            {
                return this._eargs.Number.Text;
            }
        }

        public string NumberType
        {
            get
            {
                return this._eargs.Number.NumberType;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return this._eargs.Number.BestFrame.TimeStamp;
            }
        }

        /// <summary>
        /// Empty when image storage is off or the image could not be saved; otherwise the path of the stored JPEG.
        /// </summary>
        public string ImageFileName { get; }

        public int MovementDirection
        {
            get
            {
                // The direction enum is narrowed to a byte before widening to int, so only its low
                // eight bits reach the client. The native callback struct uses the same
                // conversion.
                return (byte)this._eargs.Number.MovementDirection;
            }
        }

        public void SaveImageToFile(string filename)
        {
            // Saves the frame carried in the event arguments, not a live channel snapshot. Because
            // it goes through SaveMatrix, errors are logged and not thrown.
            VideoCoreCom.SaveMatrix(filename, this._eargs.Matrix);
        }

        private readonly NumberRecognizedEventArgs _eargs;

        internal RecarSolution(NumberRecognizedEventArgs eargs, string imageFilename)
        {
            this._eargs = eargs;
            this.ImageFileName = imageFilename;
        }
    }
}
