using System.Windows;

namespace TaichiHome
{
    /// <summary>
    /// Starts the program with the home window.
    /// </summary>
    public partial class App : Application
    {
    }
}
