/*
 * Checks the written pages and thumbnails by building small image trees in a fresh temp folder and
 * running ElementWriterModel the way MainForm does. Tree creates the folders and 800x1200 images,
 * Make records InfoMake's skip flag by folder name, and Read loads a written page. The tests cover
 * page order and links, thumbnails, skipping up-to-date pages, ReativeLevel, the late-loading
 * script, scroll saving and the settings file format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;

namespace ComicHTMLMaker2.Tests
{
    public class PageTests
    {
        /// <summary>Makes a fresh folder with an 800x1200 image at each given path under it.</summary>
        internal static string Tree(params string[] images)
        {
            // The Guid folder keeps tests apart. "comics" is only created when an image needs it,
            // so Tree() returns a path that does not exist.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "comics");
            foreach (var image in images)
            {
                string path = Path.Combine(root, image);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var b = new Bitmap(800, 1200)) b.Save(path);
            }
            return root;
        }

        /// <summary>Writes the tree as the program does and returns InfoMake's skip flag per folder.</summary>
        static Dictionary<string, bool> Make(string root, ElementSetting s)
        {
            var skips = new Dictionary<string, bool>();
            var model = new ElementWriterModel();
            // Keyed by folder name, so a later event for the same name replaces the earlier flag,
            // and names must be unique in the tree.
            model.InfoMake += (depth, skip, e) => skips[e.Name] = skip;
            model.Write(new Element(root, s));
            return skips;
        }

        static string Read(string root, string page) { return File.ReadAllText(Path.Combine(root, page)); }

        [Fact]
        public void PageTreeLinksPagesInVersionOrderAndLeavesOutEmptyFolders()
        {
            // Names are given out of order to test the numeric sort. "ch9" against "ch10" reaches
            // digit runs "9" and "10", and the shorter run sorts first, so ch9 precedes ch10 and
            // 2.jpg precedes 10.jpg.
            string root = Tree("ch10/1.jpg", "ch9/10.jpg", "ch9/2.jpg", "ch11/1.jpg");
            // A folder without images must get no page and no menu entry.
            Directory.CreateDirectory(Path.Combine(root, "empty"));
            Make(root, new ElementSetting { ReativeLevel = 1 });

            string menu = Read(root, "menu.html");
            Assert.StartsWith("<!DOCTYPE html>", menu);
            Assert.True(menu.IndexOf("ch9/comic.html") < menu.IndexOf("ch10/comic.html"));
            Assert.DoesNotContain("empty", menu);
            string ch9 = Read(root, "ch9/comic.html");
            Assert.True(ch9.IndexOf("\"2.jpg\"") < ch9.IndexOf("\"10.jpg\""));
            string ch10 = Read(root, "ch10/comic.html");
            // The Prev, Next and Up links are relative to the page's own folder, hence the "../"
            // prefix.
            Assert.Contains("<a href=\"../ch9/comic.html\">Prev</a>", ch10);
            Assert.Contains("<a href=\"../menu.html\">Up</a>", ch10);
            Assert.Contains("<a href=\"../ch11/comic.html\">Next</a>", ch10);
            Assert.False(File.Exists(Path.Combine(root, "empty", Element.COMIC)));
        }

        [Fact]
        public void ThumbnailsAreTakenFromTheFirstChildWithImagesOrThePlaceholder()
        {
            string root = Tree("series/a/x/1.jpg", "series/b/1.jpg");
            // Level 3 lets pages reach series/a/x, three folders below the root.
            Make(root, new ElementSetting { ReativeLevel = 3 });

            // series/a has no images of its own, so series borrows from series/b.
            foreach (var folder in new[] { "series/b", "series" })
                using (var thumb = new Bitmap(Path.Combine(root, folder, Element.TITLE_IMG)))
                    Assert.Equal(new Size(200, 300), thumb.Size);
            // The 800x1200 images are scaled to width 200, giving the 200x300 thumbnails checked
            // above. The root's only child, series, has no images of its own, so the root gets the
            // square placeholder.
            using (var thumb = new Bitmap(Path.Combine(root, Element.TITLE_IMG)))
                Assert.Equal(new Size(200, 200), thumb.Size);
        }

        [Fact]
        public void UpToDatePagesAreSkippedUnlessForced()
        {
            string root = Tree("ch1/1.jpg");
            var s = new ElementSetting { ReativeLevel = 1 };
            // The first run writes the page, and the second finds it up to date and reports a
            // skip.
            Assert.False(Make(root, s)["ch1"]);
            Assert.True(Make(root, s)["ch1"]);
            // The thumbnail beside the images is not a page.
            Assert.DoesNotContain(Element.TITLE_IMG, Read(root, "ch1/comic.html"));

            // Overwriting the thumbnail with text makes any regeneration of it detectable.
            string thumb = Path.Combine(root, "ch1", Element.TITLE_IMG);
            File.WriteAllText(thumb, "broken");
            // Forcing rewrites the page, so no skip is reported, but the old thumbnail is kept.
            s.UpdateForceFlag = true;
            Assert.False(Make(root, s)["ch1"]);
            Assert.Equal("broken", File.ReadAllText(thumb));
            // With both flags set, the thumbnail is regenerated and is a 200-wide image again.
            s.UpdateImageFlag = true;
            Make(root, s);
            using (var b = new Bitmap(thumb)) Assert.Equal(200, b.Width);
        }

        [Fact]
        public void ReativeLevelLimitsTheFolderLevelsThatGetPages()
        {
            string root = Tree("a/1.jpg", "a/b/1.jpg");
            // At level 0 only the root is written, so no event is raised for a.
            Assert.False(Make(root, new ElementSetting { ReativeLevel = 0 }).ContainsKey("a"));
            Make(root, new ElementSetting { ReativeLevel = 1 });
            Assert.True(File.Exists(Path.Combine(root, "a", Element.COMIC)));
            Assert.False(File.Exists(Path.Combine(root, "a/b", Element.COMIC)));
            // At level 2, a has a subfolder with a page, so a gets a menu as well.
            Make(root, new ElementSetting { ReativeLevel = 2 });
            Assert.True(File.Exists(Path.Combine(root, "a", Element.MENU)));
            Assert.True(File.Exists(Path.Combine(root, "a/b", Element.COMIC)));
        }

        [Fact]
        public void LateFlagLeavesImagesPastLateLimitToTheScript()
        {
            string root = Tree("ch1/1.jpg", "ch1/2.jpg", "ch1/3.jpg");
            // With three images and LateLimit 2, only img1 and img2 get a src. The script starts
            // from nextCount 2 and loads up to maxCount 3.
            Make(root, new ElementSetting { ReativeLevel = 1, LateFlag = true, LateLimit = 2 });

            string page = Read(root, "ch1/comic.html");
            Assert.Contains("var nextCount = 2;", page);
            Assert.Contains("maxCount = 3;", page);
            Assert.Contains("function startLoad()", page);
            Assert.Contains("<body onload=\"startLoad();\">", page);
            Assert.Contains("<img id=\"img2\" alt=\"2.jpg\" src=\"2.jpg\">", page);
            Assert.Contains("<img id=\"img3\" alt=\"3.jpg\" src=\"\">", page);
            // The menu's thumbnails count after its images: here the one thumbnail is img1.
            Assert.Contains("<img id=\"img1\" alt=\"ch1/temp.png\" src=\"ch1/temp.png\">", Read(root, "menu.html"));
        }

        [Fact]
        public void ScrollSaveFlagKeepsTheReadingPosition()
        {
            string root = Tree("1.jpg");
            // Default level 0 still writes the root's own comic page because the root holds the
            // image.
            Make(root, new ElementSetting { ScrollSaveFlag = true });

            string page = Read(root, "comic.html");
            Assert.Contains("var ScrollSaver", page);
            Assert.Contains("localStorage", page);
            Assert.Contains("onload=\"window.onscroll=ScrollSaver.scrolled;window.onresize=ScrollSaver.resized;\"", page);
            // Without LateFlag no startLoad script is written, and onload only installs the scroll
            // handlers.
            Assert.DoesNotContain("startLoad", page);
        }

        [Fact]
        public void SettingSaveAndLoadRoundTripAndRejectAnotherVersion()
        {
            string file = Path.Combine(Tree(), "setting.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // UpdateImageFlag stays false, so the round trip also covers a false field.
            var s = new ElementSetting { ReativeLevel = 3, UpdateForceFlag = true, LateFlag = true, LateLimit = 7, ScrollSaveFlag = true, RunImmediate = true };
            s.Save(file);
            Assert.Equal(s, ElementSetting.Load(file));

            // The four bytes of int 2 are read as another version, and Load throws the exception
            // that MainForm catches.
            File.WriteAllBytes(file, BitConverter.GetBytes(2));
            Assert.Throws<InvalidDataException>(() => ElementSetting.Load(file));
        }
    }
}
