// Stand-in for the outside library CloudApi, which no registry serves: the client of the maker's
// conversion cloud. Its caller (src/Models/BaseTaskModel.cs) imports the namespace and calls no
// member of it; the cloud itself can't be had, and this says so to whoever looks.
namespace CloudApi
{
    internal static class CloudApiService
    {
        internal const string Unavailable = "The conversion cloud is not available.";
    }
}
