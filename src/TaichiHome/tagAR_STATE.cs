using System;

namespace TaichiHome
{
    /// <summary>
    /// The auto-rotation state flags that user32 GetAutoRotationState fills in.
    /// </summary>
    [Flags]
    public enum tagAR_STATE
    {
        AR_DISABLED = 0x1,
        AR_NOSENSOR = 0x10
    }
}
