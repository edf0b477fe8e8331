/*
 * Drives MainForm in-process through its internal controls: it sets the inputs, clicks Make, then
 * checks the log text and the files on disk. The tests cover an accepted folder, an empty path, a
 * folder holding only a text file, and the settings file, which one test overwrites and then
 * deletes.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ComicHTMLMaker2.Tests
{
    /// <summary>Drives the main window as a user does; needs a display (xvfb-run).</summary>
    public class FormTests
    {
        [Fact]
        public void MakeWritesThePagesAndLogsEachFolder()
        {
            string root = PageTests.Tree("ch1/1.jpg");
            using (var form = new MainForm(new string[0]))
            {
                form.Show();
                form.folderBox.Text = root;
                // Level 1 gives pages to the root's direct subfolders, so ch1 is logged at depth
                // 1.
                form.levelBox.Value = 1;
                form.makeButton.PerformClick();
                Assert.Contains("  ch1 written", form.logBox.Text);
            }
            Assert.True(File.Exists(Path.Combine(root, Element.MENU)));
            Assert.True(File.Exists(Path.Combine(root, "ch1", Element.COMIC)));
        }

        [Fact]
        public void MakeWritesNothingForAnEmptyOrWrongFolder()
        {
            // Tree with no images returns a path it never creates, so the folder is made here with
            // only a text file.
            string root = PageTests.Tree();
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "notes.txt"), "");
            using (var form = new MainForm(new string[0]))
            {
                form.Show();
                foreach (var folder in new[] { "", root })
                {
                    form.folderBox.Text = folder;
                    form.logBox.Clear();
                    form.makeButton.PerformClick();
                    Assert.StartsWith("Choose a folder", form.logBox.Text);
                }
            }
            // The text file is still alone, so neither attempt wrote a page or thumbnail.
            Assert.Single(Directory.GetFiles(root));
        }

        [Fact]
        public void SettingsAreKeptAndRunImmediateMakesTheGivenFolderAtStart()
        {
            string root = PageTests.Tree("1.jpg");
            try
            {
                // A settings file of another version leaves the defaults.
                File.WriteAllBytes(MainForm.SETTING_FILE, System.BitConverter.GetBytes(2));
                using (var form = new MainForm(new string[0]))
                {
                    Assert.Equal(0, form.lateLimitBox.Value);
                    form.Show();
                    form.lateLimitBox.Value = 5;
                    form.immediateBox.Checked = true;
                    // Closing saves LateLimit 5 and RunImmediate on for the next window.
                    form.Close();
                }
                using (var form = new MainForm(new[] { root }))
                {
                    Assert.Equal(5, form.lateLimitBox.Value);
                    form.Show();
                    // Pumping pending messages lets the Shown handler run Make before the page is
                    // checked.
                    Application.DoEvents();
                    Assert.True(File.Exists(Path.Combine(root, Element.COMIC)));
                }
            }
            finally
            {
                // The shared settings file is deleted even when an assertion fails.
                File.Delete(MainForm.SETTING_FILE);
            }
        }
    }
}
