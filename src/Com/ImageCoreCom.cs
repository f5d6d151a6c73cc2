/*
 * Exposes the image core to COM as its default IImageCore implementation. RecogOneImageFromCh
 * ignores the channel, file name, image type and quality arguments, and returns a new empty
 * PlatesList on every call.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Drawing;
using System.Drawing.Drawing2D;

using Mallenom;
using Mallenom.Diagnostics;
using Mallenom.Diagnostics.Logs;
using Mallenom.Imaging;
using Mallenom.Video;

using Image = Mallenom.Imaging.Image;

namespace Recar2.Com {
  [Guid("65354B2F-C3F3-4E3C-8716-BF62BEAC9B46")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(IImageCore))]
  [ComVisible(true)]
  internal sealed class ImageCoreCom : IImageCore {


    #region IImageCore Members

    public IPlatesList RecogOneImageFromCh( int channelNum, string fNameToStore = null, string imgType = "jpg", int quality = 85 ) { 
      return new PlatesList();
    }

    #endregion
  }
}
