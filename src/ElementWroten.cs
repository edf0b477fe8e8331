namespace ComicHTMLMaker2
{
    /// <summary>
    /// skip is true when no page is written for the element.
    /// </summary>
    public delegate void ElementWroten(int depth, bool skip, Element element);
}
