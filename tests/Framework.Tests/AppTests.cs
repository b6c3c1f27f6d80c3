using System;
using System.IO;
using DalreVia;
using SCADATools;
using Xunit;

namespace Framework.Tests
{
    /// <summary>The program's application object; only one may exist in a process.</summary>
    public class AppFixture
    {
        /// <summary>
        /// Reuses an application already created in this process, since only one may exist; only
        /// when there is none is the program's own created.
        /// </summary>
        public readonly CSCADAApp App = CSCADAApp.App ?? new MDIArhitech.CMyApp();
    }

    /// <summary>
    /// Every class in the "App" collection shares this one fixture, and xUnit does not run those
    /// classes in parallel.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    [Collection("App")]
    public class AppTests
    {
        readonly CSCADAApp App;
        public AppTests(AppFixture f) { App = f.App; }

        /// <summary>
        /// Seconds are counted from 2000-01-01 00:00:00. Example: 2004-03-01 is 1461 + 31 + 29 =
        /// 1521 days on, giving 1521 * 86400 = 131414400, plus 12:30:15 (45015 s) = 131459415.
        /// </summary>
        [Theory]
        [InlineData(2000, 1, 1, 0, 0, 0, 0UL)]
        [InlineData(2000, 1, 2, 0, 0, 0, 86400UL)]
        [InlineData(2001, 1, 1, 0, 0, 1, 31622401UL)]
        [InlineData(2004, 3, 1, 12, 30, 15, 131459415UL)]
        public void DateConversions(int y, int mo, int d, int h, int mi, int s, ulong seconds)
        {
            // The 250 ms checks that Date2Sec drops milliseconds, Date2Milliseconds keeps them,
            // and Sec2Date returns whole seconds.
            DateTime dt = new DateTime(y, mo, d, h, mi, s, 250);
            Assert.Equal(seconds, App.Date2Sec(dt));
            Assert.Equal(seconds * 1000 + 250, App.Date2Milliseconds(dt));
            Assert.Equal(new DateTime(y, mo, d, h, mi, s), App.Sec2Date(seconds));
        }

        [Theory]
        [InlineData("2024-02-29T23:59:59")]
        [InlineData("2023-12-31T23:59:59")]
        [InlineData("2026-12-13T19:06:44")]
        public void Sec2DateReversesDate2Sec(string date)
        {
            // Parsed with the invariant culture so the result does not depend on the machine's
            // date format; the leap day and year ends are covered.
            DateTime dt = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(dt, App.Sec2Date(App.Date2Sec(dt)));
        }

        [Fact]
        public void LanguageTable()
        {
            string file = Path.GetTempFileName();
            // The first line has no @ and is not an entry. Leading spaces are allowed, inner
            // quotes survive, and \n becomes a newline. The second "Hello" does not replace the
            // first. An entry without quotes reads like an unknown key.
            File.WriteAllText(file, "comment\n  @Hello = \"Hi \"there\"\"\n@Two=\"a\\nb\"\n@Hello = \"second\"\n@Broken = no quotes\n");
            Assert.True(CLanguageSupport.LoadFromFile(file));
            // Deleted before the lookups, so _G must answer from the table held in memory.
            File.Delete(file);
            Assert.Equal("Hi \"there\"", CLanguageSupport._G("Hello"));
            Assert.Equal("a\nb", CLanguageSupport._G("Two"));
            Assert.Equal("????", CLanguageSupport._G("Broken"));
            Assert.Equal("????", CLanguageSupport._G("NoSuchKey"));
            // A missing file throws rather than returning false.
            Assert.Throws<FileNotFoundException>(() => CLanguageSupport.LoadFromFile(file));
        }

        [Fact]
        public void LanguageLineWithOneQuoteIsSkipped()
        {
            string file = Path.GetTempFileName();
            // A value with only its opening quote is dropped without swallowing the following
            // line.
            File.WriteAllText(file, "@Half = \"no closing quote\n@After = \"loaded\"\n");
            Assert.True(CLanguageSupport.LoadFromFile(file));
            File.Delete(file);
            Assert.Equal("????", CLanguageSupport._G("Half"));
            Assert.Equal("loaded", CLanguageSupport._G("After"));
        }

        [Fact]
        public void CGuidComparedWithNull()
        {
            // CGuid's == and != must accept null on either side.
            CGuid none = null, g = new CGuid(Guid.NewGuid());
            Assert.True(none == null);
            Assert.True(g != null);
            // Two CGuid instances holding the same Guid compare equal.
            Assert.True(g == new CGuid((Guid)g));
        }

        [Fact]
        public void ShippedLanguageHasEveryKeyOfTheFramework()
        {
            // The path is relative to the working directory, so the shipped language folder must
            // sit beside the test binaries. "????" marks a key the table lacks.
            Assert.True(CLanguageSupport.LoadFromFile(Path.Combine("Language", "English", "Language.txt")));
            foreach (string key in new[] { "FileMenu", "AdjustmentsMenu", "ExternalViewMenu", "AboutMenu", "HelpMenu", "GlobalSettings", "OKText" })
                Assert.NotEqual("????", CLanguageSupport._G(key));
        }

        [Fact]
        public void DirectoryManagerPaths()
        {
            // A unique folder per run keeps runs apart.
            string root = Path.Combine(Path.GetTempPath(), "dm" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Sounds"));
            File.WriteAllText(Path.Combine(root, "Sounds", "Click.WAV"), "");
            CDirectoryManager dm = new CDirectoryManager();
            // The lower-case "sounds" must resolve to the existing "Sounds" folder.
            Assert.True(dm.Add("SoundsDir", CDirectoryManager.FromUniversalPath(root + "{0}sounds")));
            // Add creates missing nested folders. A second Add under the same key returns false
            // and keeps the first path.
            Assert.True(dm.Add("NewDir", root + "/a/b"));
            Assert.False(dm.Add("NewDir", root + "/c"));
            Assert.True(Directory.Exists(Path.Combine(root, "a", "b")));
            // the on-disk spelling of an existing folder and file is kept
            Assert.Equal(Path.Combine(root, "Sounds") + "/", dm.Get("SoundsDir"));
            Assert.Equal(Path.Combine(root, "Sounds", "Click.WAV"), dm.FilePath("SoundsDir", "click.wav"));
            // A file that is not on disk keeps the spelling it was asked for.
            Assert.Equal(Path.Combine(root, "Sounds", "New.wav"), dm.FilePath("SoundsDir", "New.wav"));
            Assert.Null(dm.Get("Unknown"));
            string rel;
            Assert.True(CDirectoryManager.TryToMakeRelativePath(dm.Get("SoundsDir"), Path.Combine(root, "Sounds", "Night.shh"), out rel));
            Assert.Equal("Night.shh", rel);
            // An empty target path cannot be made relative.
            Assert.False(CDirectoryManager.TryToMakeRelativePath(dm.Get("SoundsDir"), "", out rel));
            Directory.Delete(root, true);
        }
    }
}
