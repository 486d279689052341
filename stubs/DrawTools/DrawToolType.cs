// Stand-in for the outside library DrawTools, which no registry serves: the drawing tool chosen on
// a page, with the value its caller uses.
namespace DrawTools
{
    public enum DrawToolType
    {
        /// <summary>
        /// No drawing: the pointer selects.
        /// </summary>
        Pointer,
    }
}
