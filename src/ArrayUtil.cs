using System;

namespace ComicHTMLMaker2
{
    public static class ArrayUtil
    {
        public static string[] Process(string[] items, Func<string, string> f)
        {
            return Array.ConvertAll(items, new Converter<string, string>(f));
        }

        public static string[] FilterLine(string[] items, Predicate<string> predicate)
        {
            return Array.FindAll(items, predicate);
        }

        /// <summary>
        /// Sorts the names in place so that runs of digits compare by their number: 2.jpg comes
        /// before 10.jpg and ch9 before ch10.
        /// </summary>
        public static string[] VersionSort(string[] names)
        {
            Array.Sort(names, VersionCompare);
            return names;
        }

        private static int VersionCompare(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string na = a.Substring(si, i - si).TrimStart('0'), nb = b.Substring(sj, j - sj).TrimStart('0');
                    // Equal-length digit runs without leading zeros compare as numbers when
                    // compared as text.
                    int c = na.Length != nb.Length ? na.Length - nb.Length : string.CompareOrdinal(na, nb);
                    if (c != 0) return c;
                }
                else
                {
                    if (a[i] != b[j]) return a[i] - b[j];
                    i++;
                    j++;
                }
            }
            return (a.Length - i) - (b.Length - j);
        }
    }
}
