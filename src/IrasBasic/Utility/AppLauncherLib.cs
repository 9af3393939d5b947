/// The launcher library's namespace: ProjectSettingsActivity imports it, but no type of it is
/// called from the app's code, so it declares none.
namespace AppLauncherLib
{
}
