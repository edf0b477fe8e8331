/*
 * Reads resources embedded in the running assembly. Load opens one by its manifest name, and
 * LoadAndWrite copies its whole text to a writer and then closes the stream.
 */
using System.IO;
using System.Reflection;

namespace ComicHTMLMaker2
{
    public static class AssemblyUtil
    {
        public static Stream Load(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        public static void LoadAndWrite(TextWriter write, string name)
        {
            using (StreamReader r = new StreamReader(Load(name)))
            {
                write.Write(r.ReadToEnd());
            }
        }
    }
}
