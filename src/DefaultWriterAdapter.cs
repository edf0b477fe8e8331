/*
 * Fills the variable parts of a generated page through three callbacks that ElementWriterModel
 * calls in order: head content, extra attributes for the body tag, and body content. The head and
 * the body look at the same two settings. When late loading or scroll saving is on, the head
 * embeds script text from assembly resources and the body tag gets an onload handler that sets it
 * up. The body lists the folder's own images and then its child folders' thumbnails under one
 * running img numbering, with the Prev/Up/Next bar above and below.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ComicHTMLMaker2
{
    public class DefaultWriterAdapter : IWriterAdapter
    {
        public void WriteHeadChip(TextWriter write, Element data)
        {
            // The folder name is HTML-encoded so names containing < or & cannot break the markup.
            write.WriteLine("<title>{0}</title>", WebUtility.HtmlEncode(data.Name));
            AssemblyUtil.LoadAndWrite(write, "ComicHTMLMaker2.src.style.txt");
            ElementSetting info = data.Setting;
            if (info.LateFlag || info.ScrollSaveFlag)
            {
                write.WriteLine("<script type=\"text/javascript\"><!--");
                if (info.LateFlag)
                {
                    // Both counters are written as JavaScript globals just before the late-loading
                    // resource text. maxCount equals the number of img ids the body writes: with 5
                    // images and 2 child folders it is 7, for img1 to img7.
                    write.WriteLine("var nextCount = {0};", info.LateLimit);
                    write.WriteLine("var  maxCount = {0};", data.ImageFiles.Length + data.Leafs.Length);
                    AssemblyUtil.LoadAndWrite(write, "ComicHTMLMaker2.src.script-late.txt");
                }
                if (info.ScrollSaveFlag)
                {
                    AssemblyUtil.LoadAndWrite(write, "ComicHTMLMaker2.src.script-scrollsave.txt");
                }
                write.WriteLine("// --></script>");
            }
        }

        public void WriteBodyAttribute(TextWriter write, Element data)
        {
            var info = data.Setting;
            bool bLate = info.LateFlag, bScroll = info.ScrollSaveFlag;
            if (bLate || bScroll)
            {
                // The handler names written here refer to the scripts that WriteHeadChip embeds
                // under the same two flags, so both methods must change together.
                write.Write(" onload=\"");
                if (bLate) write.Write("startLoad();");
                if (bScroll)
                {
                    write.Write("window.onscroll=ScrollSaver.scrolled;");
                    write.Write("window.onresize=ScrollSaver.resized;");
                }
                write.Write("\"");
            }
        }

        public void WriteBodyChip(TextWriter write, Element data)
        {
            var info = data.Setting;
            var imgList = data.ImageFiles;
            var leafList = data.Leafs;
            var late = info.LateFlag;
            var lateLimit = info.LateLimit;
            // Built once and written twice, above and below the content.
            string next_prev_url;
            {
                StringBuilder p_sb = new StringBuilder();
                var links = new Element[] { data.Prev, data.Up, data.Next };
                var labels = new string[] { "Prev", "Up", "Next" };
                p_sb.AppendLine("<div class=\"linkDiv\">");
                p_sb.AppendLine(" <ul>");
                for (int i = 0; i < labels.Length; i++)
                {
                    var link = links[i];
                    // A missing neighbour still gets an empty list item, so the three slots keep
                    // their positions; for example, the first child has no Prev.
                    if (link != null)
                    {
                        // Each link is relative to the current page file: a page at
                        // C:\a\b\comic.html linking to C:\a\c\comic.html gets ../c/comic.html.
                        Uri pageUri = new Uri(Path.Combine(data.Location, data.FileName));
                        Uri linkUri = new Uri(Path.Combine(link.Location, link.FileName));
                        p_sb.AppendLine(string.Format("  <li><a href=\"{0}\">{1}</a></li>",
                            WebUtility.HtmlEncode(pageUri.MakeRelativeUri(linkUri).ToString()), labels[i]));
                    }
                    else p_sb.AppendLine("  <li>&nbsp;</li>");
                }
                p_sb.AppendLine(" </ul>");
                p_sb.AppendLine("</div>");
                next_prev_url = p_sb.ToString();

                if (info.LateFlag || info.ScrollSaveFlag)
                {
                    write.WriteLine("<script type=\"text/javascript\"></script>");
                    write.WriteLine("<noscript><strong>Javascriptを有効にしてください</strong></noscript>");
                }
                write.Write(next_prev_url);
            }

            if (imgList.Length != 0)
            {
                write.WriteLine("<div class=\"imageDiv\">");
                write.WriteLine(" <ul class=\"imageList\">");
                // 画像
                for (int i = 0; i < imgList.Length; i++)
                {
                    // With late loading on, images from index LateLimit onward get an empty src
                    // and keep their name only in alt. With LateLimit 3, img1 to img3 have a src
                    // and img4 onward start blank.
                    var imgName = WebUtility.HtmlEncode(imgList[i]);
                    write.WriteLine("  <li><img id=\"img{0}\" alt=\"{1}\" src=\"{2}\"></li>",
                        i + 1, imgName, late && lateLimit <= i ? "" : imgName);
                }

                write.WriteLine(" </ul>");
                write.WriteLine("</div>");
            }

            if (leafList.Length != 0)
            {
                write.WriteLine("<div class=\"menuDiv\">");
                write.WriteLine(" <ul class=\"menuList\">");
                // Menu ids continue after the image ids, and the late cutoff uses the same running
                // index. So with 4 images and LateLimit 3, every thumbnail starts with an empty
                // src.
                int idOffset = imgList.Length;
                for (int i = 0; i < leafList.Length; i++)
                {
                    var leaf = leafList[i];
                    // Each thumbnail points at the temp.png that Element.CreateImage saves in the
                    // child folder, and the link points at the child's own page file.
                    var image = WebUtility.HtmlEncode(leaf.Name + "/" + Element.TITLE_IMG);
                    write.WriteLine("  <li class=\"menuItem\">" +
                                "<a href=\"{0}/{1}\">" + // url/comic.html
                                "<img id=\"img{2}\" alt=\"{3}\" src=\"{4}\">" + // temp.png
                                "<br>" +
                                "{0}" + // name
                                "</a>" +
                                "</li>",
                        WebUtility.HtmlEncode(leaf.Name), WebUtility.HtmlEncode(leaf.FileName),
                        i + idOffset + 1,
                        image, late && lateLimit <= i + idOffset ? "" : image);
                }

                write.WriteLine(" </ul>");
                write.WriteLine("</div>");
            }

            write.Write(next_prev_url);
        }
    }
}
