/*
 * Holds recognized plates as an indexed list for COM callers. GetPlate returns null for a negative
 * index or one not below Length, so an empty list gives null for any index.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace Recar2.Com {
  [Guid("5B8BCC53-5DFD-470B-88FE-C92128A26890")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(IPlatesList))]
  [ComVisible(false)]
  internal sealed class PlatesList : IPlatesList {
    private readonly List<IRecarSolution> _plates = new List<IRecarSolution>();

    public int Length {
      get { return _plates.Count; }
    }

    public IRecarSolution GetPlate(int i) {
      if(i >= 0 && i < Length)
        return _plates[i];
      return null;
    }
  }
}
