using System;
using System.Windows.Forms;

namespace ComicHTMLMaker2
{
    static class Program
    {
        /// <summary>
        /// The first argument, when given, is the comic folder (as when a folder is dropped on the
        /// program).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args));
        }
    }
}
