/*
 * Checks the Misc helpers with xUnit: splitting a folder entry into directory, IMDB key and file
 * names, the release-word match score, writing and reading back the counts file, and taking the
 * IMDB key from nfo text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Subtitle_Monster.src;
using Xunit;

public class MiscTests
{
    [Fact]
    public void ParseMovieReadsFolderEntries()
    {
        var misc = new Misc();
        string dir = Path.Combine("movies", "Matrix");

        misc.parseMovie(dir + ";The.Matrix.1999.avi;0133093");
        Assert.Equal(dir, misc.getMovieDir());
        Assert.Equal("0133093", misc.getMovieIMDB());
        Assert.Equal("The.Matrix.1999.avi", misc.getMovieName());
        Assert.Equal(Path.Combine(dir, "The.Matrix.1999.avi"), misc.getMovieFileName());

        // The empty part after the folder gives an empty key, since it is neither a key nor a file
        // name, and the two file names make getMovieName return the multi marker.
        misc.parseMovie(dir + ";;CD1.avi;CD2.avi");
        Assert.Equal("", misc.getMovieIMDB());
        Assert.Equal("!MULTI!", misc.getMovieName());
        Assert.Equal(new[] { "CD1.avi", "CD2.avi" }, misc.getMovieNames());
    }

    [Fact]
    public void SubtitleMatchScoresReleaseWords()
    {
        var misc = new Misc();
        Assert.Equal(100, misc.isThisSubCompatible("The.Matrix.1999.720p", "The.Matrix.1999.720p", "The Matrix", true));
        // The release words Alpha and Beta are both missing from the subtitle name, so the score
        // is 0 * 100 / 2 = 0.
        Assert.Equal(0, misc.isThisSubCompatible("Alpha.Beta", "Gamma.Delta", "Omega", true));
        // Title words are left out: 1999 of 1999, 720p and BluRay fits.
        Assert.Equal(33, misc.isThisSubCompatible("The.Matrix.1999.720p.BluRay", "The.Matrix.1999.DVDRip", "The Matrix", true));
        Assert.Equal(100, misc.isThisSubCompatible("MATRIX.1999", "matrix.1999", "Other", true));
        // Matching is case-sensitive here, so the release words are MATRIX and 1999, because the
        // title Other removes none. Only 1999 appears in the subtitle name, so the score is 1 *
        // 100 / 2 = 50.
        Assert.Equal(50, misc.isThisSubCompatible("MATRIX.1999", "matrix.1999", "Other", false));
        // When only title words are left, they are scored.
        Assert.Equal(50, misc.isThisSubCompatible("Matrix.Reloaded", "Matrix", "The Matrix Reloaded", true));
    }

    [Fact]
    public void CountsFileReadsBackInOrder()
    {
        string path = Path.GetTempFileName();
        // The keys are given unsorted, so the check tests that reading follows the written line
        // order, ending with key 200, rather than sorted order; the zero count checks that a zero
        // value reads back.
        var counts = new Dictionary<long, int> { { 300, 5 }, { 100, 200 }, { 200, 0 } };

        Misc.DictWrite(counts, path);
        var read = Misc.DictRead(path);
        // The temp file is deleted before the asserts, so a failing assertion does not leave it
        // behind.
        File.Delete(path);

        Assert.Equal(counts.ToList(), read.ToList());
        Assert.Equal(200, read.Last().Key);
    }

    [Fact]
    public void NfoKeyIsTheFirstTitleId()
    {
        Assert.Equal("0133093", Misc.getIMDBkey("Movie Name: The Matrix\nIMDB: http://www.imdb.com/title/tt0133093/ tt0234215"));
        Assert.Equal("", Misc.getIMDBkey("Movie Name: The Matrix\nhttp://example.org/"));
    }
}
