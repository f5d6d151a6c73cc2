namespace Recar2
{
    using System.Runtime.InteropServices;

    public enum AlgorithmVersion
    {
        Base = 0,
        PreLocalization = 1,
        Lite = 2
    }

    [ComVisible(false)]
    public enum MovementDirection : byte
    {
        /// <summary>
        /// Passed to COM clients as a plain int: 0, 1 or 2.
        /// </summary>
        Undefined = 0,
        BottomUp = 1,
        TopDown = 2
    }
}
