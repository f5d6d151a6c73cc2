/*
 * Declares an IUnknown-based COM interface through which a host's event buffer depth is set and
 * read, external events carrying source, message and data strings are raised, and the buffer is
 * cleared.
 */
namespace Recar2.AddIn
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("ab634004-f13d-11d0-a459-004095e1daea")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    // ReSharper disable InconsistentNaming
    public interface IAsyncEvent
    // ReSharper restore InconsistentNaming
    {
        void SetEventBufferDepth(int lDepth);
        void GetEventBufferDepth(ref int plDepth);
        void ExternalEvent(string bstrSource, string bstrMessage, string bstrData);
        void CleanBuffer();
    }
}
