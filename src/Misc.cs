using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Subtitle_Monster.src
{
    /// <summary>Helpers for the movie folder entries, subtitle scoring, nfo keys and the daily counts file</summary>
    public class Misc
    {
        private String movieDir = "";
        private String movieIMDB = "";
        private String[] movieNames = new String[0];

        /// <summary>Reads one folder entry of the search: "folder;part;part...", each part a video file name or an nfo's IMDB key</summary>
        /// <param name="info">The folder entry</param>
        public void parseMovie(String info)
        {
            String[] parts = info.Split(';');
            movieDir = parts[0];
            // Keys are digits only (or empty when an nfo held none); file names always carry an extension.
            movieIMDB = parts.Skip(1).FirstOrDefault(p => p != "" && p.All(char.IsDigit)) ?? "";
            movieNames = parts.Skip(1).Where(p => !p.All(char.IsDigit)).ToArray();
        }

        public String getMovieDir()
        {
            return movieDir;
        }

        public String getMovieIMDB()
        {
            return movieIMDB;
        }

        public String[] getMovieNames()
        {
            return movieNames;
        }

        /// <summary>The one file name of the entry, or "!MULTI!" when the folder holds several</summary>
        public String getMovieName()
        {
            return movieNames.Length > 1 ? "!MULTI!" : movieNames[0];
        }

        /// <summary>The full path of the entry's one file</summary>
        public String getMovieFileName()
        {
            return movieDir + Path.DirectorySeparatorChar + movieNames[0];
        }

        /// <summary>How well a subtitle's release name fits the movie file's name, in percent</summary>
        /// <param name="movieFile">The movie file name without extension</param>
        /// <param name="subFile">The subtitle file name without extension</param>
        /// <param name="movieName">The movie's title, whose words are not counted</param>
        /// <param name="ignoreCase">Compare the words ignoring case</param>
        public int isThisSubCompatible(String movieFile, String subFile, String movieName, bool ignoreCase)
        {
            StringComparer comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            String[] movieWords = splitWords(movieFile);
            String[] titleWords = splitWords(movieName);
            String[] releaseWords = movieWords.Where(w => !titleWords.Contains(w, comparer)).ToArray();
            if (releaseWords.Length == 0)
            {
                releaseWords = movieWords;
            }
            if (releaseWords.Length == 0)
            {
                return 0;
            }
            String[] subWords = splitWords(subFile);
            return releaseWords.Count(w => subWords.Contains(w, comparer)) * 100 / releaseWords.Length;
        }

        private static String[] splitWords(String name)
        {
            return Regex.Split(name, "[^\\p{L}\\p{Nd}]+").Where(w => w != "").ToArray();
        }

        /// <summary>The digits of the first IMDB title id in an nfo text, or "" when there is none</summary>
        /// <param name="content">The nfo text</param>
        public static String getIMDBkey(String content)
        {
            Match match = Regex.Match(content, "\\btt(\\d+)");
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>Writes the daily download counts, a line an entry: ticks;count</summary>
        public static void DictWrite(Dictionary<long, int> counts, String path)
        {
            File.WriteAllLines(path, counts.Select(kv => kv.Key + ";" + kv.Value));
        }

        /// <summary>Reads the daily download counts back in the order they were written</summary>
        public static Dictionary<long, int> DictRead(String path)
        {
            var counts = new Dictionary<long, int>();
            foreach (String line in File.ReadAllLines(path).Where(l => l != ""))
            {
                String[] parts = line.Split(';');
                counts.Add(long.Parse(parts[0]), int.Parse(parts[1]));
            }
            return counts;
        }
    }
}
