/*
 * Loads and saves user preferences through the application settings store. On load, the page
 * labels the quality slider, refills the password box and adds one checkbox per entry in
 * MainWindow.Languages, ticking each one whose ID appears in the saved list. Saving writes the
 * controls back into Settings.Default, encrypting the password for the current Windows user, then
 * shows a status message that fades out.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using OSDBnet;
using Subtitle_Monster.Properties;

namespace Subtitle_Monster.pages
{
    /// <summary>
    /// Interaction logic for settingsPage.xaml
    /// </summary>
    public partial class settingsPage : Page
    {
        public settingsPage()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Sorts the slider value into three bands with strict thresholds: above 75, above 30 up to
        /// 75, and 30 or below. For example, 75 lands in the middle band and 30 in the lowest.
        /// </summary>
        private void updateSliderQuality()
        {
            if (slSubQuality.Value > 75)
            {
                lblSubQuality.Content = "Perfectionist! [" + slSubQuality.Value + "]";
                lblSubQuality.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1C8F55"));
                txtSubInfo.Text = "If there aren't any good subtitles, don't download them at all.";
            }
            else if (slSubQuality.Value > 30)
            {
                lblSubQuality.Content = "Balanced [" + slSubQuality.Value + "]";
                lblSubQuality.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF959520"));
                txtSubInfo.Text = "I want multiple quality subtitle choises.";
            }
            else
            {
                lblSubQuality.Content = "Low [" + slSubQuality.Value + "]";
                lblSubQuality.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7E0404"));
                txtSubInfo.Text = "I feel lucky! Don't care about timings and quality, i just want subtitles.";
            }
        }

        private void slSubQuality_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while the XAML sets the slider's initial value, before the
            // page has loaded; Page_Loaded calls updateSliderQuality itself to cover that first
            // value.
            if (this.IsLoaded)
            {
                updateSliderQuality();
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Properties.Settings.Default["username"] = osUsername.Text;
                // Stored encrypted for the current Windows user; savedPassword reads it back.
                Properties.Settings.Default["password"] = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(osPassword.Password), null, DataProtectionScope.CurrentUser));
                Properties.Settings.Default["downOnlyOne"] = radDownOnlyOne.IsChecked;
                Properties.Settings.Default["saveMasterCopy"] = cbMasterCopy.IsChecked;
                Properties.Settings.Default["skipSome"] = cbSkipSome.IsChecked;
                // The cast drops the fraction, so a slider value of 62.7 is stored as 62.
                Properties.Settings.Default["subQuality"] = (int)slSubQuality.Value;

                // The setting is cleared first, then each checked box appends its ToolTip (the
                // language ID) followed by a semicolon, so checking IDs a and b gives "a;b;" with
                // a trailing separator.
                Properties.Settings.Default["Languages"] = "";
                foreach (CheckBox cb in lwLanguage.Items)
                {
                    if (cb.IsChecked.Value == true)
                    {
                        Properties.Settings.Default["Languages"] = string.Concat(Properties.Settings.Default["Languages"], cb.ToolTip, ";");
                    }
                }
                
                Properties.Settings.Default.Save();

                settInfo.Content = "Settings successfuly saved!";
            }
            catch
            {
                settInfo.Content = "Error! Settings not saved.";
            }
            finally
            {
                // This runs in finally so that the success or error text is always shown, then
                // faded from fully opaque to invisible over 2.5 seconds.
                Storyboard sb = new Storyboard();
                TimeSpan duration = TimeSpan.FromMilliseconds(2500);
                DoubleAnimation animation = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = new Duration(duration)
                };

                Storyboard.SetTargetName(animation, settInfo.Name);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Label.OpacityProperty));

                sb.Children.Add(animation);

                sb.Begin(settInfo);
            }
        }

        /// <summary>The saved password, decrypted</summary>
        public static string savedPassword()
        {
            string stored = Properties.Settings.Default["password"].ToString();
            try
            {
                // Reverses the save path: the stored text is Base64-decoded and then decrypted
                // with DPAPI under the current Windows user, so only that user account can read it
                // back.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
            }
            catch
            {
                // Empty, or saved in plain text by an earlier version
                return stored;
            }
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            updateSliderQuality();

            osPassword.Password = savedPassword();

            // The saved string splits into language IDs, with an empty last entry left by the
            // trailing semicolon.
            string[] allLang = Subtitle_Monster.Properties.Settings.Default["Languages"].ToString().Split(';');

            foreach (Language l in MainWindow.Languages)
            {
                CheckBox cb = new CheckBox();

                cb.Content = l.LanguageName;
                // The ToolTip carries the SubLanguageID, which is both the value Button_Click
                // saves and the value checked against the saved list.
                cb.ToolTip = l.SubLanguageID;

                if (allLang.Contains(cb.ToolTip))
                {
                    cb.IsChecked = true;
                }

                lwLanguage.Items.Add(cb);
            }
        }
    }
}
