// Stand-in for the OSDBnet client library and the subtitle service behind it, which can't be
// had here. It answers from a local store folder named by the environment variable OSDB_STORE:
// languages.txt ("id;name" a line), subtitles.txt ("imdbId;movie name;language id;subtitle file
// name;movie file name" a line) and the subtitle files beside them. Sign-in is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OSDBnet
{
    /// <summary>
    /// Both Login overloads return the same store client and ignore the user name and password, so
    /// sign-in cannot fail here, unlike the real client, which calls the service.
    /// </summary>
    public static class Osdb
    {
        public static IAnonymousClient Login(string language, string userAgent)
        {
            return new StoreClient(Environment.GetEnvironmentVariable("OSDB_STORE"));
        }

        public static IAnonymousClient Login(string username, string password, string language, string userAgent)
        {
            return Login(language, userAgent);
        }
    }

    public interface IAnonymousClient : IDisposable
    {
        IList<Language> GetSubLanguages();
        IList<Subtitle> SearchSubtitlesFromImdb(string languages, string imdbId);
        IList<Subtitle> SearchSubtitlesFromFile(string languages, string filename, string imdbId);
        string DownloadSubtitleToPath(string path, Subtitle subtitle);
    }

    public class Language
    {
        public string LanguageName { get; set; }
        public string SubLanguageID { get; set; }
    }

    public class Subtitle
    {
        public string LanguageId { get; set; }
        public string ImdbId { get; set; }
        public string SubtitleFileName { get; set; }
        public string MovieName { get; set; }
    }

    internal class StoreClient : IAnonymousClient
    {
        private readonly string store;

        public StoreClient(string store)
        {
            this.store = store;
        }

        public IList<Language> GetSubLanguages()
        {
            return ReadStore("languages.txt")
                .Select(f => new Language { SubLanguageID = f[0], LanguageName = f[1] })
                .ToList();
        }

        public IList<Subtitle> SearchSubtitlesFromImdb(string languages, string imdbId)
        {
            return Search(languages, f => f[0] == imdbId);
        }

        public IList<Subtitle> SearchSubtitlesFromFile(string languages, string filename, string imdbId)
        {
            // The stub ignores imdbId and matches only the store's movie file name column,
            // ignoring case; the real OSDBnet client hashes the video file and searches the
            // service by that hash and the file size.
            return Search(languages, f => string.Equals(f[4], Path.GetFileName(filename), StringComparison.OrdinalIgnoreCase));
        }

        public string DownloadSubtitleToPath(string path, Subtitle subtitle)
        {
            File.Copy(Path.Combine(store, subtitle.SubtitleFileName), path, true);
            return path;
        }

        public void Dispose()
        {
        }

        private IList<Subtitle> Search(string languages, Func<string[], bool> matches)
        {
            string[] asked = languages.Split(',').Where(id => id != "").ToArray();
            return ReadStore("subtitles.txt")
                .Where(f => asked.Contains(f[2]) && matches(f))
                .Select(f => new Subtitle { ImdbId = f[0], MovieName = f[1], LanguageId = f[2], SubtitleFileName = f[3] })
                .ToList();
        }

        private IEnumerable<string[]> ReadStore(string file)
        {
            return File.ReadAllLines(Path.Combine(store, file)).Where(l => l != "").Select(l => l.Split(';'));
        }
    }
}
