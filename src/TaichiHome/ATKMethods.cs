namespace TaichiHome
{
    /// <summary>
    /// The states and commands of the touchpad and touch-panel switches.
    /// </summary>
    public static class ATKMethods
    {
        public enum TOUCH_STATUS
        {
            TS_UNKNOWN,
            TS_ENABLED,
            TS_DISABLED
        }

        public enum TOUCH_CMD
        {
            TC_READ,
            TC_ENABLE,
            TC_DISABLE,
            TC_SWITCH
        }
    }
}
