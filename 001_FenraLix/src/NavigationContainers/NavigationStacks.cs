/*
 * Names the app's navigation stacks; each value equals its field name, so the same string
 * identifies a stack wherever it is registered or switched to.
 */
namespace FenraLix.NavigationContainers
{
    public static class NavigationStacks
    {
        public static string LoginNavigationStack = "LoginNavigationStack";
        public static string LogoutNavigationStack = "LogoutNavigationStack";
        public static string HomeNavigationStack = "HomeNavigationStack";
        public static string VersionChkNavigationStack = "VersionChkNavigationStack";
    }
}
