/*
 * A window of display-mode buttons plus two buttons that close it. Each mode button starts
 * SplendidStatusChange.exe from StaticTools.CurrentDirectory with a single argument, 1 through 6
 * in the order Normal, Gamma, Vivid, Theater, Soft, MyProfile. It then pauses before returning.
 * The window keeps no state, and nothing here reads the process's result.
 */
using System.Windows;
using System.Windows.Controls;


namespace TaichiHome.Controls
{
    /// <summary>
    /// SplendidContent.xaml 的互動邏輯
    /// </summary>
    public partial class SplendidContent : Window
    {
        public SplendidContent()
        {
            InitializeComponent();
        }

        private void closeBtn_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Behaves the same as the close button, because both handlers only call Close.
        /// </summary>
        private void DoneBtn_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void NormalBTN_Click_1(object sender, RoutedEventArgs e)
        {
            // The path is built by appending a backslash and the file name, so CurrentDirectory is
            // expected to have no trailing separator.
            StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\SplendidStatusChange.exe", "1");
            // The 500 ms pause runs on the UI thread, so the window takes no further clicks until
            // it ends.
            System.Threading.Thread.Sleep(500);
        }

        private void GammaBTN_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\SplendidStatusChange.exe", "2");
            System.Threading.Thread.Sleep(500);
        }

        private void VividBTN_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\SplendidStatusChange.exe", "3");
            System.Threading.Thread.Sleep(500);
        }
       
        private void TheaterBTN_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\SplendidStatusChange.exe", "4");
            System.Threading.Thread.Sleep(500);
        }

        private void SoftBTN_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\SplendidStatusChange.exe", "5");
            System.Threading.Thread.Sleep(500);
        }

        private void MyProfileBTN_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\SplendidStatusChange.exe", "6");
            System.Threading.Thread.Sleep(500);
        }
    }
}
