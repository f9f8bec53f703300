using System.Runtime.InteropServices;

namespace WpdApi
{
    /// <summary>
    /// The module's native imports.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("ole32.dll")]
        internal static extern void CoUninitialize();
    }
}
