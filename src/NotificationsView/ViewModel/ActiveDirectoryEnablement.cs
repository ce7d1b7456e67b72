/*
 * Declares an empty static class in this namespace; it has no members.
 */
namespace NotificationsView.ViewModel
{
    public static class ActiveDirectoryEnablement
    {
    }
}
