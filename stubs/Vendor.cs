// Stand-ins for two of the maker's libraries that no registry serves: Tallenex.Pelvodor.Mui, its UI
// library (with no translations here, every text is its fallback), and Tallenex.AppInfo, which names
// the application.
namespace Tallenex.Pelvodor.Mui
{
    public static class Localization
    {
        public static string GetString(string key, string fallback) => fallback;
    }
}

namespace Tallenex.AppInfo
{
    public static class ApplicationInfo
    {
        public static class VendorInfoManager
        {
            public static string GetAppNameBimaxon() => "InfiniSync";
        }
    }
}
