/*
 * Declares three calls that write the head and body pieces for an Element to a TextWriter.
 */
using System.IO;

namespace ComicHTMLMaker2
{
    public interface IWriterAdapter
    {
        void WriteHeadChip(TextWriter write, Element data);
        void WriteBodyAttribute(TextWriter write, Element data);
        void WriteBodyChip(TextWriter write, Element data);
    }
}
