// Stand-in for the Java path types (java.nio.file) through which the outside library org.ofdrw
// takes its file arguments; see ConvertHelper.cs. A path here is the file name as given.
namespace java.nio.file
{
    public sealed class Path
    {
        internal Path(string value)
        {
            Value = value;
        }

        internal string Value { get; }

        public override string ToString() => Value;
    }

    public static class Paths
    {
        public static Path get(string first)
        {
            return new Path(System.IO.Path.GetFullPath(first));
        }
    }
}
