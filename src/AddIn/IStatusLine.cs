/*
 * Declares an IUnknown-based COM interface for setting a host's status line text and resetting it.
 */
namespace Recar2.AddIn
{
    using System.Runtime.InteropServices;

    [Guid("ab634005-f13d-11d0-a459-004095e1daea")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    // ReSharper disable InconsistentNaming
    public interface IStatusLine
    // ReSharper restore InconsistentNaming
    {
        void SetStatusLine(string bstrStatusLine);
        void ResetStatusLine();
    }
}
