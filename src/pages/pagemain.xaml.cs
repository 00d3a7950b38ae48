/*
 * Code-behind for a page that does nothing beyond loading its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Subtitle_Monster.pages
{
    /// <summary>
    /// Interaction logic for pageMain.xaml
    /// </summary>
    public partial class pageMain : Page
    {
        public pageMain()
        {
            InitializeComponent();
        }        
    }
}
