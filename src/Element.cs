/*
 * Models one folder of the comic tree and decides which page, if any, it gets. The constructor
 * scans the folder for image files and, while the depth limit allows, for subfolders. It then
 * classifies the folder and checks whether an existing page is out of date. CreateChildElements
 * builds the child elements and links siblings through Prev, Next and Up. CreateImage and the page
 * writer both read Leafs, so CreateChildElements must run before them. Dispose drops the arrays
 * and links once a subtree is finished.
 */
using System.IO;
using System;

namespace ComicHTMLMaker2
{
    public class Element
    {
        public const string COMIC = "comic.html";
        public const string MENU = "menu.html";
        public const string TITLE_IMG = "temp.png";

        public string Location { get; private set; }
        public string Name { get; private set; }
        public string FileName { get; private set; }
        public ElementSetting Setting { get; private set; }
        public string[] ImageFiles { get; private set; }
        public string[] LeafFolders { get; private set; }
        public ElementType Type { get; private set; }
        public Element[] Leafs { get; private set; }
        /// <summary>
        /// The thumbnail is regenerated when forced or when temp.png is missing from the folder.
        /// </summary>
        public bool ShouldUpdateImage { get { return Setting.UpdateImageFlag || !File.Exists(Path.Combine(Location,TITLE_IMG)); } }
        public bool ShouldUpdateFile { get { return Setting.UpdateForceFlag || _ShouldUpdateFile; } }
        public Element Up { get; protected set; }
        public Element Next { get; protected set; }
        public Element Prev { get; protected set; }

        private bool _ShouldUpdateFile = true;

        public Element(string tgtFile, ElementSetting s)
        {
            // Subfolders are listed only while ReativeLevel exceeds NowDepth. With ReativeLevel 2,
            // the root (depth 0) and its children (depth 1) list subfolders, but grandchildren do
            // not, so they can only become comic pages.
            string[] leafFolder = s.ReativeLevel <= s.NowDepth ?
                new string[]{}
              : ArrayUtil.VersionSort(
                    ArrayUtil.Process(
                        Directory.GetDirectories(tgtFile),
                        Path.GetFileName));
            string[] imageFiles = Directory.GetFiles(tgtFile);
            // Only bare file names are kept, filtered by IsComicImage and then ordered by
            // ArrayUtil.VersionSort. Location must be combined back in before a file can be
            // opened.
            imageFiles = ArrayUtil.VersionSort(
                           ArrayUtil.Process(
                               ArrayUtil.FilterLine(imageFiles, IsComicImage),
                               Path.GetFileName));

            Location = tgtFile;
            Name = Path.GetFileName(tgtFile);
            Setting = s;
            ImageFiles = imageFiles;
            LeafFolders = leafFolder;
            // Any subfolder makes this a menu, even when images are also present. A folder with
            // neither becomes None and has a null FileName.
            if (leafFolder.Length == 0)
                if (imageFiles.Length == 0) {
                    Type = ElementType.None;
                    FileName = null;
                } else {
                    Type = ElementType.Comic;
                    FileName = COMIC;
                }
            else {
                Type = ElementType.Menu;
                FileName = MENU;
            }
            if (Type != ElementType.None && File.Exists(Path.Combine(Location,FileName))) {
                DateTime folderTime = Directory.GetLastWriteTime(Location);
                DateTime pageTime = File.GetLastWriteTime(Path.Combine(Location, FileName));
                // The page counts as current unless the folder was written more than a minute
                // after it. A folder at 10:05 and a page at 10:03 give 10:04 < 10:05, so the page
                // is updated; a page at 10:04:30 gives 10:05:30, so it is not. With no existing
                // page, the field stays true.
                pageTime = pageTime.AddMinutes(1);
                _ShouldUpdateFile = folderTime > pageTime;
            }
        }

        public void CreateChildElements()
        {
            // ElementSetting is a struct, so this is a copy, and raising NowDepth for the children
            // leaves this element's Setting untouched.
            ElementSetting recurSetting = Setting;
            recurSetting.NowDepth++;
            var leafList = new System.Collections.Generic.List<Element>(LeafFolders.Length);
            Element back = null;
            foreach(var leaf in LeafFolders)
            {
                var leafe = new Element(Path.Combine(Location, leaf), recurSetting);
                // Children of type None are dropped before linking, so Prev and Next skip over
                // them and chain only elements that will have pages.
                if (leafe.Type != ElementType.None)
                {
                    if (back != null) back.Next = leafe;
                    leafe.Prev = back;
                    leafe.Up = this;
                    leafList.Add(leafe);
                    back = leafe;
                }
            }
            Leafs = leafList.ToArray();
        }

        public void CreateImage()
        {
            string source = null;
            string target = Path.Combine(Location, TITLE_IMG);
            // A menu folder borrows the first image of the first child that has images. If no
            // child has one, source stays null and the embedded placeholder is used.
            if (ImageFiles.Length == 0)
            {
                foreach (var leaf in Leafs)
                    if (leaf.ImageFiles.Length != 0)
                    {
                        source = Path.Combine(leaf.Location, leaf.ImageFiles[0]);
                        break;
                    }
            }
            else
            {
                source = Path.Combine(Location, ImageFiles[0]);
            }

            using (System.Drawing.Bitmap sourceImage = source != null ?
            new System.Drawing.Bitmap(source)
          : null)
            using (System.Drawing.Bitmap thumbnail = sourceImage != null ?
            new System.Drawing.Bitmap(sourceImage, 200, sourceImage.Height * 200 / sourceImage.Width)
          : new System.Drawing.Bitmap(AssemblyUtil.Load("ComicHTMLMaker2.src.noimage.png")))
            {
                thumbnail.Save(target);
            }
        }

        public static bool IsElement(string tgtFile)
        {
            if (System.IO.Directory.Exists(tgtFile))
            {
                string[] files = System.IO.Directory.GetDirectories(tgtFile);
                // Any subfolder counts, even an empty one; otherwise at least one comic image is
                // required.
                if (files.Length != 0) return true;
                files = System.IO.Directory.GetFiles(tgtFile);
                files = ArrayUtil.FilterLine(files, IsComicImage);
                if (files.Length != 0) return true;
            }
            return false;
        }

        public static bool IsComicImage(string path)
        {
            string s = Path.GetFileName(path);
            // The thumbnail's own name is excluded so it is never listed as a page image. This
            // name check is case-sensitive, while the extension check is not.
            if (s == TITLE_IMG) return false;
            switch (Path.GetExtension(path).ToLower())
            {
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".png":
                case ".bmp":
                    return true;
            }
            return false;
        }

        public void Dispose()
        {
            // Afterwards Leafs, LeafFolders and ImageFiles are null, so CreateChildElements,
            // CreateImage and page writing no longer work on this element.
            var LeafList = Leafs;
            var FileList = LeafFolders;
            var ImgList = ImageFiles;
            for (int i = 0; i < LeafList.Length; i++) LeafList[i] = null;
            for (int i = 0; i < FileList.Length; i++) FileList[i] = null;
            for (int i = 0; i < ImgList.Length; i++) ImgList[i] = null;
            Leafs = null;
            LeafFolders = null;
            ImageFiles = null;
            Next = null;
            Prev = null;
            Up = null;
        }
    }
}
