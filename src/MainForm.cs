/*
 * Builds the program's single window: a row of inputs for the folder and each ElementSetting
 * value, a Make button and a log box. At start it fills the inputs from the settings file, and it
 * saves them back there when the window closes. Make checks the folder and builds an Element from
 * its full path with the current Setting. ElementWriterModel then writes it, and each element it
 * reports adds one indented line to the log.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ComicHTMLMaker2
{
    public class MainForm : Form
    {
        /// <summary>
        /// The file sits beside the executable, so it is found whatever the working directory is.
        /// </summary>
        public static readonly string SETTING_FILE =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ComicHTMLMaker2.dat");

        internal TextBox folderBox = new TextBox { Width = 400 };
        /// <summary>
        /// Maximum is raised from the default of 100 so that any non-negative int from the settings
        /// file fits.
        /// </summary>
        internal NumericUpDown levelBox = new NumericUpDown { Maximum = int.MaxValue };
        internal NumericUpDown lateLimitBox = new NumericUpDown { Maximum = int.MaxValue };
        internal CheckBox forceBox = new CheckBox { Text = "UpdateForce", AutoSize = true };
        internal CheckBox imageBox = new CheckBox { Text = "UpdateImage", AutoSize = true };
        internal CheckBox lateBox = new CheckBox { Text = "Late", AutoSize = true };
        internal CheckBox scrollBox = new CheckBox { Text = "ScrollSave", AutoSize = true };
        internal CheckBox immediateBox = new CheckBox { Text = "RunImmediate", AutoSize = true };
        internal Button makeButton = new Button { Text = "Make" };
        internal TextBox logBox = new TextBox
        {
            Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill
        };

        public MainForm(string[] args)
        {
            Text = "ComicHTMLMaker2";
            Width = 640;
            Height = 480;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panel.Controls.AddRange(new Control[] {
                new Label { Text = "Folder", AutoSize = true }, folderBox,
                new Label { Text = "ReativeLevel", AutoSize = true }, levelBox,
                new Label { Text = "LateLimit", AutoSize = true }, lateLimitBox,
                forceBox, imageBox, lateBox, scrollBox, immediateBox, makeButton });
            Controls.Add(logBox);
            Controls.Add(panel);

            // A file that Load rejects leaves the defaults.
            ElementSetting s = new ElementSetting();
            if (File.Exists(SETTING_FILE))
            {
                // Only these two exceptions are caught, and any other read failure leaves the
                // constructor.
                try { s = ElementSetting.Load(SETTING_FILE); }
                catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException) { }
            }
            levelBox.Value = s.ReativeLevel;
            lateLimitBox.Value = s.LateLimit;
            forceBox.Checked = s.UpdateForceFlag;
            imageBox.Checked = s.UpdateImageFlag;
            lateBox.Checked = s.LateFlag;
            scrollBox.Checked = s.ScrollSaveFlag;
            immediateBox.Checked = s.RunImmediate;

            // Only the first argument is used, and only as the folder.
            if (args.Length > 0) folderBox.Text = args[0];
            makeButton.Click += (sender, e) => Make();
            // The saved flag is read here, not the checkbox. Making waits for Shown so that its
            // log lines appear in a visible window, and it needs a folder argument.
            if (s.RunImmediate && args.Length > 0) Shown += (sender, e) => Make();
            // Whatever the controls hold at close becomes the next start's defaults, even if Make
            // never ran.
            FormClosed += (sender, e) => Setting.Save(SETTING_FILE);
        }

        /// <summary>
        /// Each get builds a new ElementSetting from the controls, converting the decimal values to
        /// int.
        /// </summary>
        public ElementSetting Setting
        {
            get
            {
                return new ElementSetting
                {
                    ReativeLevel = (int)levelBox.Value,
                    UpdateForceFlag = forceBox.Checked,
                    UpdateImageFlag = imageBox.Checked,
                    LateFlag = lateBox.Checked,
                    LateLimit = (int)lateLimitBox.Value,
                    ScrollSaveFlag = scrollBox.Checked,
                    RunImmediate = immediateBox.Checked,
                };
            }
        }

        private void Make()
        {
            string folder = folderBox.Text;
            // An empty box or a folder that IsElement rejects logs a message and writes nothing.
            if (folder.Length == 0 || !Element.IsElement(folder))
            {
                Log("Choose a folder that holds images or folders: " + folder);
                return;
            }
            // The relative links between pages need a full path.
            var element = new Element(Path.GetFullPath(folder), Setting);
            var model = new ElementWriterModel();
            // The name is indented two spaces per depth level, so depth 1 gives "  ch1 written".
            model.InfoMake += (depth, skip, e) =>
                Log(new string(' ', depth * 2) + e.Name + (skip ? " skipped" : " written"));
            model.Write(element);
        }

        private void Log(string line)
        {
            logBox.AppendText(line + Environment.NewLine);
        }
    }
}
