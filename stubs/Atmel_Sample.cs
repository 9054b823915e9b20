// Stand-in for the touch-screen controller's vendor library (a device, not rebuilt here): it records
// the state it is asked for and reports it back. The panel starts enabled.
namespace Atmel_Sample
{
    public class AtmelClass
    {
        private bool _enabled = true;

        public bool SetStatus(bool enable)
        {
            _enabled = enable;
            return true;
        }

        public bool IsEnable()
        {
            return _enabled;
        }
    }
}
