using System.Runtime.InteropServices;

namespace Common.Core
{
    /// <summary>
    /// Window state kept by the app; keeps the display awake.
    /// </summary>
    public class WindowStatus
    {
        private const uint EsContinuous = 0x80000000;
        private const uint EsDisplayRequired = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        /// <summary>
        /// Keeps the display from going to sleep while the app runs.
        /// </summary>
        public static void DisableDisplayTimeout()
        {
            SetThreadExecutionState(EsContinuous | EsDisplayRequired);
        }
    }
}
