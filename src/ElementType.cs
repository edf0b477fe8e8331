/*
 * Lists three element kinds: None, Comic and Menu.
 */
namespace ComicHTMLMaker2
{
    public enum ElementType
    {
        None,
        Comic,
        Menu,
    }
}
