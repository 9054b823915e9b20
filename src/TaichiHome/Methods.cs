/*
 * Reads which display topology Windows is using and maps it to one of the four projection states.
 * GetStates first asks user32 how many path and mode entries the current configuration has, sizes
 * byte buffers from those counts, then queries the configuration, which also returns a topology
 * ID. Only that ID is used; the buffers are never read. A failure at either call, or an ID not
 * listed, gives PC_SCREEN_ONLY.
 */
using System.Runtime.InteropServices;

namespace TaichiHome
{
    public static class Methods
    {
        /// <summary>
        /// The projection states: the computer's own screen only, duplicated, extended, or the
        /// second screen only.
        /// </summary>
        public enum EDisplayState
        {
            PC_SCREEN_ONLY,
            DUPLICATE,
            EXTEND,
            SECOND_SCREEN_ONLY
        }

        public static class WinApi
        {
            public static class User_32
            {
                /// <summary>
                /// Passed to both calls so the counts come from the same database the query reads;
                /// with this flag the query also fills the topology ID.
                /// </summary>
                const uint QDC_DATABASE_CURRENT = 0x4;
                const int ERROR_SUCCESS = 0;
                // The sizes of DISPLAYCONFIG_PATH_INFO and DISPLAYCONFIG_MODE_INFO; only the
                // topology is read, so the arrays are filled as plain bytes.
                const int PATH_INFO_SIZE = 72;
                const int MODE_INFO_SIZE = 64;
                // DISPLAYCONFIG_TOPOLOGY_ID values.
                const int DISPLAYCONFIG_TOPOLOGY_CLONE = 0x2;
                const int DISPLAYCONFIG_TOPOLOGY_EXTEND = 0x4;
                const int DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x8;

                [DllImport("user32.dll")]
                static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

                [DllImport("user32.dll")]
                static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, byte[] pathInfoArray, ref uint numModeInfoArrayElements, byte[] modeInfoArray, out int currentTopologyId);

                /// <summary>
                /// Reads the current display topology. A failed query reads as the computer's own
                /// screen only.
                /// </summary>
                public static EDisplayState GetStates()
                {
                    uint numPaths;
                    uint numModes;
                    if (GetDisplayConfigBufferSizes(QDC_DATABASE_CURRENT, out numPaths, out numModes) != ERROR_SUCCESS)
                    {
                        return EDisplayState.PC_SCREEN_ONLY;
                    }
                    // Each buffer holds count times entry size; for example, 2 paths and 4 modes
                    // give 144 and 256 bytes.
                    byte[] paths = new byte[numPaths * PATH_INFO_SIZE];
                    byte[] modes = new byte[numModes * MODE_INFO_SIZE];
                    int topology;
                    // The counts go in by ref, so the query may rewrite them, but nothing reads
                    // them afterwards.
                    if (QueryDisplayConfig(QDC_DATABASE_CURRENT, ref numPaths, paths, ref numModes, modes, out topology) != ERROR_SUCCESS)
                    {
                        return EDisplayState.PC_SCREEN_ONLY;
                    }
                    switch (topology)
                    {
                        case DISPLAYCONFIG_TOPOLOGY_CLONE:
                            return EDisplayState.DUPLICATE;
                        case DISPLAYCONFIG_TOPOLOGY_EXTEND:
                            return EDisplayState.EXTEND;
                        case DISPLAYCONFIG_TOPOLOGY_EXTERNAL:
                            return EDisplayState.SECOND_SCREEN_ONLY;
                        // Any other topology ID is read as the computer's own screen only, the
                        // same result as a failed query.
                        default:
                            return EDisplayState.PC_SCREEN_ONLY;
                    }
                }
            }
        }
    }
}
