/*
 * Declares an IUnknown-based COM interface for an add-in lifecycle. Init receives the host
 * connection as an IDispatch object, Done ends the session, and GetInfo fills a variant SafeArray
 * passed by reference.
 */
namespace Recar2.AddIn
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("AB634001-F13D-11d0-A459-004095E1DAEA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    // ReSharper disable InconsistentNaming
    public interface IInitDone
    // ReSharper restore InconsistentNaming
    {
        void Init([MarshalAs(UnmanagedType.IDispatch)] object pConnection);
        void Done();
        void GetInfo([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] info);
    }
}
