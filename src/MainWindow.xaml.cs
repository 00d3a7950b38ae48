/*
 * Runs the main window of a subtitle downloader. At startup it logs into the subtitle service
 * through the OSDBnet client. Once loaded, it restores a download counter for the current quota
 * period from a file under the user's application data folder. StartFolderSearch scans a chosen
 * folder into infoTabHold, one entry per directory. The magic button then starts a
 * BackgroundWorker that parses each entry and calls processMovieForSub to search, rank and
 * download subtitles, filling FinalResults and finalFnames. Progress and quota go to the controls
 * bound by loadMainFrame, and the counter is written back when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.IO;
using Subtitle_Monster.src;
using OSDBnet;
using Subtitle_Monster.pages;
using System.ComponentModel;
using System.Threading;
using Subtitle_Monster.Properties;
using System.CodeDom.Compiler;

namespace Subtitle_Monster
{
    /// <summary>The main window for the Subtitle Monster App</summary>
    public partial class MainWindow : Window
    {
         /// <summary>
         /// Sent as the client name with every login call in the constructor.
         /// </summary>
         private static String USER_AGENT = "subtitleMonster";
        private static String VERSION = "0.1.5";
         /// <summary>Total number of movies to process. Used for % counter</summary>
        private int MOVIES_FOUND = 0;


        /// <summary>
        /// Built by StartFolderSearch: each entry starts with a directory path, followed by
        /// ';'-prefixed parts in the order files were met, namely an IMDB key read from an .nfo
        /// file and the movie file names.
        /// </summary>
        private List<string> infoTabHold = new List<string>();
        /// <summary>
        /// Names of movies whose best subtitle scored below the subQuality setting; entries are
        /// only ever added here.
        /// </summary>
        private List<string> badTabHold = new List<string>();
        /// <summary>
        /// Start ticks of the quota period, used as the key into DownloadCounts. Window_Loaded may
        /// replace it with a stored key less than a day old, so the 200-download limit keeps
        /// counting over that earlier period instead of restarting at each launch.
        /// </summary>
        private static long TODAY = DateTime.Now.Ticks;
        private static string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Cleared at the start of each run and filled with one path per processed movie, in the
        /// same order as FinalResults.
        /// </summary>
        public static List<String> finalFnames = new List<String>();
        /// <summary>
        /// Pairs each processed movie's display name, with a reason suffix when it fell below the
        /// required quality, with its quality score.
        /// </summary>
        public static List<KeyValuePair<String, int>> FinalResults = new List<KeyValuePair<String, int>>();
        /// <summary>
        /// Maps a period's start ticks to the downloads made in it. Every path through
        /// Window_Loaded leaves a TODAY key in place, which the indexers elsewhere need, or they
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<long, int> DownloadCounts = new Dictionary<long, int>();
        private Misc miscFuncs = new Misc();
        /// <summary>
        /// Filled once in the constructor; an empty list when no client could be created.
        /// </summary>
        public static IList<Language> Languages;
        /// <summary>
        /// Stays null when both the named and the anonymous login fail.
        /// </summary>
        IAnonymousClient osdb;
        BackgroundWorker BackgroundWorker1 = new BackgroundWorker();
        /// <summary>
        /// lblStatus and prgBar point into the current pageMain and are null until loadMainFrame
        /// runs.
        /// </summary>
        TextBlock lblStatus;
        ProgressBar prgBar;

    

        /// <summary>Starts the app. Checks for login information and then logs in</summary>
        public MainWindow()
        {
            InitializeComponent();
            InitializeBackgroundWorker();

            try
            {
                
                // Saved credentials are used only when the username is not empty or the literal
                // "Username" and a password is stored; otherwise the login is anonymous.
                string usern = Properties.Settings.Default["username"].ToString();
                string passw = settingsPage.savedPassword();
                if (usern != "" && usern != "Username" && passw != "")
                {
                    osdb = Osdb.Login(usern, passw, "eng", USER_AGENT);
                }
                else
                {
                    osdb = Osdb.Login("eng", USER_AGENT);
                }
            }
            catch (Exception ex)
            {
                // On any login error the message is shown and an anonymous login is tried once
                // more, ignoring its failure. The folder button stays disabled so no scan can
                // start; only RunWorkerCompleted turns it back on.
                MessageBox.Show(ex.Message);
                try
                {
                    osdb = Osdb.Login("eng", USER_AGENT);
                }
                catch { }
                BTNmovieFolder.IsEnabled = false;
            }
            finally
            {
                // With no connection at all the window still opens, with no languages to choose.
                Languages = osdb != null ? osdb.GetSubLanguages() : new List<Language>();
            }
        }

      

        #region Background Stuff
        /// <summary>Sets up the background worker stuff for doing async stuff</summary>
        private void InitializeBackgroundWorker()
        {
            BackgroundWorker1.DoWork += new DoWorkEventHandler(BackgroundWorker1_DoWork);
            BackgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker1_RunWorkerCompleted);
            BackgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker1_ProgressChange);
            // Both flags must be set, since ReportProgress and CancelAsync throw
            // InvalidOperationException on a worker that does not allow them.
            BackgroundWorker1.WorkerReportsProgress = true;
            BackgroundWorker1.WorkerSupportsCancellation = true;
        }

        #region Event Handlers

        /// <summary>The thing that actually does all the work. Goes through movies and finds the subs</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">does work listener</param>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // processed counts movies handled so far for the percentage; processGood counts those
            // that met the quality setting.
            int processed = 0;
            int processGood = 0;
            int i = 0;
            // The static result lists are emptied here, so they only ever hold the latest run.
            FinalResults.Clear();
            finalFnames.Clear();
            foreach (var info in infoTabHold)
            {
                // Cancellation is checked before each entry and before each movie of a multi-movie
                // entry, so the movie being downloaded always finishes first.
                if (BackgroundWorker1.CancellationPending==true)
                {
                    e.Cancel = true;
                    return;
                }
                // Percentage of movies done, in integer division; for example 3 processed of 8
                // found gives 300 / 8 = 37.
                i = processed * 100 / MOVIES_FOUND;
                // parseMovie loads the entry into the shared miscFuncs, whose getters then read
                // from it, so entries must be handled strictly one after another.
                miscFuncs.parseMovie(info);
                String mName = miscFuncs.getMovieName();
                // The "!MULTI!" name marks an entry holding several movies; each is processed with
                // a path built from the entry's directory and the movie name.
                if (mName == "!MULTI!")
                {
                    String[] movies = miscFuncs.getMovieNames();
                    foreach (var movie in movies)
                    {
                        // Empty names are skipped without being counted.
                        if (movie == "")
                        {
                            continue;
                        }
                        if (BackgroundWorker1.CancellationPending == true)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // Pauses half a second before each progress report and search.
                        i = processed * 100 / MOVIES_FOUND; System.Threading.Thread.Sleep(500);
                        BackgroundWorker1.ReportProgress(i, "Processing: " + movie);
     
                        // Exceptions from processMovieForSub, such as the daily limit or no chosen
                        // language, are not caught here, so they end the run and reach
                        // RunWorkerCompleted as e.Error.
                        int quality = processMovieForSub(miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + movie, miscFuncs.getMovieIMDB());
                        String reason = "";
                        // A score below the subQuality setting marks the movie as bad, though
                        // processMovieForSub may still have written an .nfo file for it.
                        if (quality < (int)Properties.Settings.Default["subQuality"])
                        {
                            badTabHold.Add(movie);
                            reason = " (Required quality not met)";
                        }
                        else
                        {
                            processGood++;
                        }
                        FinalResults.Add(new KeyValuePair<String, int>(movie + reason, quality));
                        finalFnames.Add(miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + movie);
                        processed++;
                    }
                }
                else
                {
                    i = processed*100/MOVIES_FOUND; System.Threading.Thread.Sleep(500);
                    BackgroundWorker1.ReportProgress(i, "Processing: " + mName);

                    // A single-movie entry uses the parsed file name directly as the path.
                    int quality = processMovieForSub(miscFuncs.getMovieFileName(), miscFuncs.getMovieIMDB());
                    String reason = "";
                    if (quality < (int)Properties.Settings.Default["subQuality"])
                    {
                        badTabHold.Add(mName);
                        reason = " (Required quality not met)";
                    }
                    else
                    {
                        processGood++;
                    }
                    FinalResults.Add(new KeyValuePair<String, int>(mName + reason, quality));
                    finalFnames.Add(miscFuncs.getMovieFileName());
                    processed++;
                }
            }
            // Sent as 100% with a summary, for example "3 out of 8 movies" when five scored too
            // low.
            BackgroundWorker1.ReportProgress(100, "Successfuly downloaded subtitles for " + processGood + " out of " + MOVIES_FOUND + " movies");
            
        }
        /// <summary>Any like clean up operations after work is done. Does not matter if sucesfull, canceled or faulted</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">work reults</param>
        private void BackgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The UI is restored the same way whether the run finished, was cancelled or failed.
            if (e.Cancelled==true)
            {
                MessageBox.Show("Opperation Canceled!");
            }
            else if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            magicButtonStop.Visibility = Visibility.Collapsed;
            prgBar.Value = 100;
            // The magic button is left disabled so the same list cannot run again until a new
            // folder scan re-enables it.
            magicButton.IsEnabled = false;
            magicButton.Visibility = Visibility.Visible;
            BTNmovieFolder.IsEnabled = true;
            lblQuota.Content = "Your daily quota: " + DownloadCounts[TODAY] + " of 200";
            pbQuota.Value = DownloadCounts[TODAY];
            // The results page is shown only when at least one movie was processed.
            if (FinalResults.Count > 0)
            {
                resultsPage contenter = new resultsPage();
                mainFrame.Content = contenter;
            }
        }
        /// <summary>Makes sure the progress bar is not it Indetermonate mode and updates the UI</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">progress information</param>
        private void BackgroundWorker1_ProgressChange(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // A folder scan or the start of a run sets indeterminate mode, which has to be cleared
            // for the percentage to show.
            if (prgBar.IsIndeterminate == true)
            {
                prgBar.IsIndeterminate = false;
            }
            prgBar.Value = e.ProgressPercentage;
            lblStatus.Text = e.UserState as String;
            lblQuota.Content = "Your daily quota: " + DownloadCounts[TODAY] + " of 200";
            pbQuota.Value = DownloadCounts[TODAY];
        }
        #endregion
        #endregion

        #region Subtitle Search
        /// <summary>Search a .nfo file for movie OSDB information</summary>
        /// <param name="movieFolder">The movie folder we are going to search</param>
        public void StartFolderSearch(string movieFolder)
        {

            // Scans the folder tree and groups files by their directory. A directory counts as new
            // only when it differs from the previous file's directory.
            prgBar.IsIndeterminate = true;
            lblStatus.Text = "Loading folder movie data...";
            // lastDir is the directory of the current entry, and nukeDir a directory whose
            // remaining files are ignored. added tells whether the current entry still needs
            // keeping, and dirFound counts its movies.
            String lastDir = "";
            String nukeDir = "";
            bool added = false;
            int dirFound = 0;
            infoTabHold.Clear();
            MOVIES_FOUND = 0;
            // Suffixes are matched with exact case, so for example a file ending in ".AVI" is not
            // picked up.
            foreach (var item in Directory.GetFiles(movieFolder, "*.*", SearchOption.AllDirectories).Where(s => s.EndsWith(".avi") || s.EndsWith(".mkv") || s.EndsWith(".mp4") || s.EndsWith(".nfo") || s.EndsWith(".sub") || s.EndsWith(".srt")))
            {
                String curDir = Path.GetDirectoryName(item);

                if (nukeDir == curDir)
                {
                    continue;
                }
                String extension = Path.GetExtension(item);
                String currFileName = Path.GetFileName(item);
                String fileName = Path.GetFileNameWithoutExtension(item).ToLower();

                // On entering a new directory, the previous one's entry is dropped if no movie was
                // added to it, and a fresh entry is started for the new one.
                if (lastDir != curDir)
                {
                    if (lastDir != "")
                    {
                        if (!added)
                        {
                            nukeDir = lastDir;
                            infoTabHold.RemoveAt(infoTabHold.Count - 1);
                        }
                    }
                    lastDir = curDir;
                    infoTabHold.Add(curDir);
                    added = false;
                    dirFound = 0;
                }
     
                   
                // With skipSome set, a subtitle file drops the whole directory: its entry is
                // removed, its movies are taken back out of MOVIES_FOUND, and its later files are
                // ignored.
                if ((extension == ".srt" || extension == ".sub"))
                {
                    if ((bool)Properties.Settings.Default["skipSome"])
                    {
                        nukeDir = curDir;
                        infoTabHold.RemoveAt(infoTabHold.Count - 1);
                        MOVIES_FOUND -= dirFound;
                        // added is set to true so the later check on a directory change, or after
                        // the loop, does not remove a second, unrelated entry.
                        added = true;
                        continue;
                    }
                }
                // An .nfo file adds its IMDB key to the current entry and never counts as a movie;
                // read errors are only written to the console.
                if (extension == ".nfo")
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(item))
                        {
                            String content = sr.ReadToEnd();
                            infoTabHold[infoTabHold.Count - 1] += ";" + Misc.getIMDBkey(content);
                        }
                        continue;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("The file could not be read:");
                        Console.WriteLine(e.Message);
                        continue;
                    }
                }

                
                // Files whose lowercased name ends in "sample" are not treated as movies, so for
                // example "Film-Sample.mkv" is left out.
                if (!fileName.EndsWith("sample") && extension != ".srt" && extension != ".sub")
                {
                    infoTabHold[infoTabHold.Count - 1] += ";" + currFileName;
                    added = true;
                    MOVIES_FOUND++;
                    dirFound++;
                }
            }
            // The last directory gets the same check as the others, since no later directory
            // change follows it.
            if (lastDir != "" && !added)
            {
                infoTabHold.RemoveAt(infoTabHold.Count - 1);
            }
           
            lblStatus.Text = "Folder Selected:\n" + Path.GetFileName(movieFolder);
            // The start button is enabled only when at least one directory entry survived the
            // scan.
            if (infoTabHold.Count > 0)
            {
                magicButton.IsEnabled = true;
                lblStatus.Text += "\n\nMovies added for subtitle download: " + MOVIES_FOUND;
                
            }
            else
            {
                lblStatus.Text += "\n\nNo movies were added for subtitle download.";
                if ((bool)Properties.Settings.Default["skipSome"])
                {
                    lblStatus.Text += "\nYou have selected to skip movies that already have subtitles. To change this setting, go to 'Settings', uncheck this option and try adding the same folder again.";
                }
            }
            prgBar.IsIndeterminate = false;
        }
        #endregion

        #region Events

        /// <summary>Folder select button click listener</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event handler</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            pageDirSelect contenter = new pageDirSelect();
            mainFrame.Content = contenter;
        }
        /// <summary>Loads the main contents frame with global variable references</summary>
        public void loadMainFrame()
        {
            // The new page's status text and progress bar become the targets of all later UI
            // updates.
            var contenter = new pageMain();
            lblStatus = contenter.txtStatus;
            prgBar = contenter.prgBar;
            mainFrame.Content = contenter;
        }

        /// <summary>Starts the actual subtitle download process, after the Magic button was clicked</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event handler</param>
        private void startDonwloadProcess(object sender, RoutedEventArgs e)
        {
            // A fresh main page is loaded first so progress reports go to the controls that are on
            // screen.
            loadMainFrame();
            lblStatus.Text = "Initializing...";
            prgBar.IsIndeterminate = true;
            magicButton.IsEnabled = false;
            BTNmovieFolder.IsEnabled = false;
            magicButton.Visibility = Visibility.Collapsed;
            magicButtonStop.Visibility = Visibility.Visible;
            // Buttons are switched before the worker starts, so only the stop button is usable
            // while it runs.
            BackgroundWorker1.RunWorkerAsync(infoTabHold);
        }
        /// <summary>Iterates through all the sub titles for the given movie and its parameters</summary>
        /// <param name="movie">The movie to process</param>
        /// <param name="imdb">The movies imdb key</param>
        private int processMovieForSub(String movie, String imdb)
        {
            // Refuses to search once the current period already holds 200 downloads.
            if (DownloadCounts[TODAY] >= 200)
            {
                throw new Exception("Limit reached!");
            }
            bool one = (bool)Properties.Settings.Default["downOnlyOne"];

            var hashs = new Dictionary<String, Subtitle>();
            var hashQuals = new Dictionary<String, int>();
            // The Languages setting is a ';'-separated list of language ids; it is sent to the
            // search joined with commas, for example "eng;fre" becomes "eng,fre".
            String[] languages = Properties.Settings.Default["Languages"].ToString().Split(';');
            if (languages.Count() == 0 || languages[0]=="")
            {
                throw new Exception("Please select at least one language from the settings page.");
            }
            IList<Subtitle> subtitles;
            // Without an IMDB key the search goes by the movie file; otherwise it goes by the key.
            if (imdb == "")
            {
                subtitles = osdb.SearchSubtitlesFromFile(languages.Aggregate((a, b) => a + "," + b), movie, imdb);
            }
            else
            {
                subtitles = osdb.SearchSubtitlesFromImdb(languages.Aggregate((a, b) => a + "," + b), imdb);
            }
            if (subtitles == null)
            {
                return 0;
            }
            if (subtitles.Count == 0)
            {
                return 0;
            }
            int maxQual = 0;
            Subtitle bestSub = null;
            String fNameNew = Path.GetFileNameWithoutExtension(movie);
            // getImdb records that no key came from an .nfo file, so one is written later.
            bool getImdb = (imdb == "");
            foreach (var sub in subtitles)
            {
                // Only subtitles in a chosen language are ranked; the first one with an IMDB id
                // supplies the key for the .nfo file.
                if (languages.Contains(sub.LanguageId))
                {
                    if (imdb == "" && sub.ImdbId != "")
                    {
                        imdb = sub.ImdbId;
                    }
                    // Scores how well the subtitle's file and movie name match the movie file's
                    // name.
                    int qual = miscFuncs.isThisSubCompatible(fNameNew, Path.GetFileNameWithoutExtension(sub.SubtitleFileName), sub.MovieName, true);
                    // A tie on quality goes to an English subtitle. hashs keeps, per language, the
                    // best sub of that language by the same rule.
                    if (bestSub == null || maxQual < qual || (maxQual == qual && sub.LanguageId=="eng"))
                    {
                        maxQual = qual;
                        bestSub = sub;
                    }
                    // When more than one subtitle may be downloaded, the best subtitle of each
                    // language is kept by the same tie rule.
                    if (!one && (!hashQuals.TryGetValue(sub.LanguageId, out int langQual) || langQual < qual || (langQual == qual && sub.LanguageId == "eng")))
                    {
                        hashQuals[sub.LanguageId] = qual;
                        hashs[sub.LanguageId] = sub;
                    }
                }
            }
 
            // Below the required quality nothing is written or downloaded, and the score is
            // returned for reporting.
            if (maxQual < (int)Properties.Settings.Default["subQuality"])
            {
                return maxQual;
            }
            // bestSub is non-null here because the first sub of a selected language is always taken.
            if (getImdb == true)
            {
                // Builds a small .nfo text with the movie name, file name and IMDB link. It is
                // written next to the movie under the movie's base name, and write errors are
                // ignored.
                String noNfo = "=========== Subtitle Monster =============";
                noNfo += "\n||====== Auto created nfo file =========||";
                noNfo += "\n=========== ================ =============";
                noNfo += "\n\nMovie Name: " + bestSub.MovieName;
                noNfo += "\nFileName: " + Path.GetFileName(movie);
                noNfo += "\nIMDB: http://www.imdb.com/title/tt" + imdb;
                 noNfo += "\n\n========created " + DateTime.Today.ToShortDateString() + " ============";
                 try
                 {
                     File.WriteAllText(miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + fNameNew + ".nfo", noNfo);
                 }
                 catch { }
            }

            // In single mode the best subtitle takes the movie's base name plus the subtitle's
            // extension, for example "Film.mkv" with "x.srt" gives "Film.srt".
            if (one == true)
            {
                String unzippedName = miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(movie) + Path.GetExtension(bestSub.SubtitleFileName);
                String query = osdb.DownloadSubtitleToPath(unzippedName, bestSub);
                // A result of "failed" or empty is taken as the daily limit: the counter is set to
                // 200 and the exception ends the run.
                if (query != "failed" && query != "")
                {
                    DownloadCounts[TODAY]++;
                }
                else
                {
                    DownloadCounts[TODAY] = 200;
                    throw new Exception("Your limit of 200 subtitles for the day is reached!");
                }
                
            }
            else
            {
                // Each language's best subtitle gets the language id in its name, for example
                // "Film.eng.srt".
                foreach (var sub in hashs)
                {
                    String unzippedName = miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(movie) + "." + sub.Key + Path.GetExtension(sub.Value.SubtitleFileName);
                    String query = osdb.DownloadSubtitleToPath(unzippedName, sub.Value);
                    if (query != "failed" && query != "")
                    {
                        DownloadCounts[TODAY]++;
                    }
                    else
                    {
                        DownloadCounts[TODAY] = 200;
                        throw new Exception("Your limit of 200 subtitles for the day is reached!");
                    }
                }
                // With saveMasterCopy set, the overall best subtitle is also copied to the name
                // without a language id, overwriting any file there; copy errors are ignored.
                if ((bool)Properties.Settings.Default["saveMasterCopy"])
                {
                    String bestLangFile = miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(movie) + "." + bestSub.LanguageId + Path.GetExtension(bestSub.SubtitleFileName);
                    String orig = miscFuncs.getMovieDir() + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(movie) + Path.GetExtension(bestSub.SubtitleFileName);

                    try
                    {
                        File.Copy(bestLangFile, orig, true);
                    }
                    catch { }
                }
            }
            return maxQual;
        }
        #endregion

        #region Window Events
        /// <summary>Loads the settings page into the main content window</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event handler</param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            settingsPage settings = new settingsPage();
            mainFrame.Content = settings;
        }

        //Event handler for the stop button
        private void magicButtonStop_Click(object sender, RoutedEventArgs e)
        {
            // Only sets the cancellation flag; DoWork stops at its next check.
            BackgroundWorker1.CancelAsync();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadMainFrame();
            Title = "Subtitle Monster v" + VERSION;
            // Makes sure the folder holding the counter file exists before it is read or written.
            if (!Directory.Exists(AppDataPath + "\\SubtitleMonster"))
            {
                Directory.CreateDirectory(AppDataPath + "\\SubtitleMonster");
            }
            if (File.Exists(AppDataPath + "\\SubtitleMonster\\monsterdown.mds"))
            {
                DownloadCounts = Misc.DictRead(AppDataPath + "\\SubtitleMonster\\monsterdown.mds");
                try
                {
                    // The last stored entry is taken as the latest period; an empty dictionary
                    // makes Last throw, which leads to the catch.
                    var last = DownloadCounts.Last();
                    var time = new DateTime(last.Key);
                    // A period older than a day starts a new one keyed by this launch, for example
                    // a stored period from 30 hours ago.
                    if (time.AddDays(1).Ticks < TODAY)
                    {
                        DownloadCounts.Add(TODAY, 0);
                        lblTimeReset.Content = "24h left till the new package";
                    }
                    else
                    {
                        // The elapsed time is read as a DateTime, so Hour is the whole hours since
                        // the period began; 5 hours 30 minutes elapsed shows "19hr(s) left".
                        time = new DateTime(TODAY - last.Key);
                        if ((24 - time.Hour) > 0)
                            lblTimeReset.Content = (24 - time.Hour) + "hr(s) left till the new package";
                        else
                            lblTimeReset.Content = (60 - time.Minute) + "min(s) left till the new package";

                        // The stored period stays current, so its count carries on.
                        TODAY = last.Key;
                        lblQuota.Content = "Your daily quota: " + DownloadCounts[TODAY] + " of 200";
                        pbQuota.Value = DownloadCounts[TODAY];
                        // With the limit already used up, no folder can be chosen in this session.
                        if (DownloadCounts[TODAY] >= 200)
                        {
                            BTNmovieFolder.IsEnabled = false;
                        }
                    }
                }
                catch
                {
                    // Any failure while reading the stored period starts a new one keyed by this
                    // launch.
                    DownloadCounts.Add(TODAY, 0);
                }

            }
            else
            {
                // On a first run the counter file is created at once with an empty period.
                DownloadCounts.Add(TODAY, 0);
                Misc.DictWrite(DownloadCounts, AppDataPath + "\\SubtitleMonster\\monsterdown.mds");
            }
        }
        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            aboutPage contenter = new aboutPage();
            mainFrame.Content = contenter;
        }
        #endregion

        private void mainFrame_LoadCompleted(object sender, NavigationEventArgs e)
        {
            //Empty content. Might be first load or newly navigated
            if (e.Content == (object)"")
            {
                return;
            }
            //Fade the new page in
            Storyboard sb = new Storyboard();
            TimeSpan ts = TimeSpan.FromMilliseconds(800);

            DoubleAnimation _db = new DoubleAnimation()
            {
                From = 0,
                To = 1,
                Duration = new Duration(ts)
            };
            //storyboard cannot be applied to inline primitive frame content. casting to page
            Page _page = (Page)e.Content;

            //set animation transitions for opacity. goes from 0 to 1 in about a second.
            Storyboard.SetTargetName(_db, _page.Name);
            // Animates the page's Opacity, with the target found by the page's Name.
            Storyboard.SetTargetProperty(_db, new PropertyPath(Page.OpacityProperty));
            sb.Children.Add(_db);
            // The page is passed as the containing object so the target name is resolved inside
            // it.
            sb.Begin(_page);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves the counts so the quota period survives a restart.
            Misc.DictWrite(DownloadCounts, AppDataPath + "\\SubtitleMonster\\monsterdown.mds");
            // The client is disposed only if a login succeeded.
            osdb?.Dispose();
        }
    }
}
