/*
 * Declares MediaKeys, a public class with no members.
 */
using System.Windows.Interop;

namespace TaichiHome
{
    public class MediaKeys
    {
    }
}
