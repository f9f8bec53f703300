using System.Runtime.InteropServices;

namespace WpdApi
{
    /// <summary>
    /// The module's native imports.
    /// </summary>
    internal static class Module1
    {
        [DllImport("ole32.dll")]
        internal static extern void CoUninitialize();
    }
}
