// Stand-in for the outside library CommonLibrary (see Logger.cs): values shared across the program.
namespace CommonLibrary.Macro
{
    public static class Macros
    {
        /// <summary>
        /// The last task id given out; callers pre-increment it to take the next one.
        /// </summary>
        public static int TaskIdIterator;
    }
}
