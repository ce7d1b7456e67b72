namespace NotificationsView.ViewModel
{
    public static class ActiveDirectoryAbleness
    {
    }
}
