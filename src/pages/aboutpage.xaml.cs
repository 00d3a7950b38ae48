/*
 * Code-behind for the about page: clicking its image opens a website in the default browser.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Subtitle_Monster.pages
{
    /// <summary>
    /// Interaction logic for aboutpage.xaml
    /// </summary>
    public partial class aboutPage : Page
    {
        public aboutPage()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           // Process.Start given a URL passes it to the shell, which opens the default browser.
           System.Diagnostics.Process.Start("http://opensubtitles.org");
        }
    }
}
