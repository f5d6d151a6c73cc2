/*
 * Declares the dispatch COM interface for one video channel: its name, identifier and running
 * state, starting and stopping, snapshot saving, motion state, feeding raw frames by an address
 * passed as a long, and opening setup dialogs.
 */
namespace Recar2.Com
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("CF4CA857-1ECD-46ff-AE31-3F088560CD5F")]
    public interface IVideoChannel
    {
        string Name { get; }

        int Id { get; }

        bool IsWorking { get; }

        bool IsProcess { get; set; }

        void Start();

        void Stop();

        void SaveCurrentImage(string filename);

        void SetMotionState(bool state);

        void SetVideoSource();

        void DispatchVideoFrame(int format, long data, int stride, int width, int height);

        void SetupAlgs();

        void SetupVideoSource();

        void SetupTransformation();
    }
}
