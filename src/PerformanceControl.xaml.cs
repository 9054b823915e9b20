/*
 * Code-behind for a panel whose content lives entirely in its XAML; it only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TaichiHome.Controls
{
    /// <summary>
    /// PerformanceControl.xaml 的互動逻辑
    /// </summary>
    public partial class PerformanceControl : UserControl
    {
        public PerformanceControl()
        {
            this.InitializeComponent();
        }
    }
}
