// Stand-in for the outside library CommonLibrary (see Logger.cs): a closed range of two values.
namespace CommonLibrary.Models
{
    public class Range
    {
        public Range(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; }

        public double End { get; }
    }
}
