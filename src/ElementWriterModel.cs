/*
 * Writes the pages of a folder tree depth first, starting from one Element. For each element that
 * has a page, it builds the children, refreshes the thumbnail when needed, and writes HTML from
 * the embedded begin text plus the adapter's three parts. It does this before visiting the
 * children. InfoMake reports each element with its depth and whether its page was left unwritten.
 */
using System.IO;

namespace ComicHTMLMaker2
{
    public class ElementWriterModel
    {
        private IWriterAdapter adapter;
        public ElementWriterModel() : this(new DefaultWriterAdapter())
        {
        }
        public ElementWriterModel(IWriterAdapter adapter)
        {
            this.adapter = adapter;
        }
        public IWriterAdapter Adapter { get { return adapter; } set { adapter = value; } }

        public event ElementWroten InfoMake;

        public void Write(Element element, int depth = 0)
        {
            if (element.Type == ElementType.None)
            {
                if (InfoMake != null) InfoMake(depth, true, element);
            }
            else
            {
                // The children must exist before CreateImage, which borrows a child's image for a
                // menu, and before the adapter lists Leafs.
                element.CreateChildElements();
                if (element.ShouldUpdateImage) element.CreateImage();
                if (element.ShouldUpdateFile)
                {
                    if (InfoMake != null) InfoMake(depth, false, element);
                    string tarFile = Path.Combine(element.Location, element.FileName);
                    // FileMode.Create replaces any existing page file.
                    using (StreamWriter write = new StreamWriter(
                        new BufferedStream(new FileStream(tarFile, FileMode.Create))))
                    {
                        AssemblyUtil.LoadAndWrite(write, "ComicHTMLMaker2.src.begin.txt");
                        // With a null adapter, only the fixed page skeleton is written.
                        if (adapter != null) adapter.WriteHeadChip(write, element);
                        write.WriteLine();
                        write.WriteLine("</head>");
                        write.Write("<body");
                        if (adapter != null) adapter.WriteBodyAttribute(write, element);
                        write.WriteLine(">");
                        if (adapter != null) adapter.WriteBodyChip(write, element);
                        write.WriteLine();
                        write.WriteLine("</body>");
                        write.WriteLine("</html>");
                    }
                }
                else
                {
                    if (InfoMake != null) InfoMake(depth, true, element);
                }
                foreach (var leaf in element.Leafs)
                {
                    Write(leaf, depth + 1);
                }
                // This runs only after every child has been written, because the children's pages
                // read this element through Up.
                element.Dispose();
            }
        }
    }
}
