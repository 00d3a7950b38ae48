/*
 * Lists the search results held in MainWindow.FinalResults, showing each entry with its subtitle
 * match percentage and colouring the row by match quality. The open-location action maps the
 * selected row back to a file by looking up the same index in MainWindow.finalFnames.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace Subtitle_Monster.pages
{
    /// <summary>
    /// Interaction logic for resultsPage.xaml
    /// </summary>
    public partial class resultsPage : Page
    {
        public resultsPage()
        {
            InitializeComponent();            
        }

        private void resPage_Loaded(object sender, RoutedEventArgs e)
        {            
            foreach(KeyValuePair<string, int> kv in MainWindow.FinalResults)
            {
                ListBoxItem lbi = new ListBoxItem();

                lbi.Content = kv.Key + " - Subtitle Match: " + kv.Value + "%";

                // The bands use strict thresholds: above 75, 31 to 75, and 30 or below, so a 75%
                // match gets the middle colour. These are the same bands and colours as the
                // settings page's quality slider.
                if (kv.Value > 75){ lbi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1C8F55")); }
                else if (kv.Value > 30){ lbi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF959520")); }
                else{ lbi.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7E0404")); }

                lstResult.Items.Add(lbi);
            }
        }

        private void OpenLocation(object sender, RoutedEventArgs e)
        {
            if (lstResult.SelectedIndex < 0)
            {
                return;
            }

            // This relies on finalFnames being in the same order as FinalResults. Explorer's
            // /select switch opens the containing folder with the file highlighted, and the quotes
            // keep paths that contain spaces intact.
            Process.Start("explorer.exe", "/select, \"" + MainWindow.finalFnames[lstResult.SelectedIndex] + "\"");
        }

        private void lstResult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
