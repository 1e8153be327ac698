// Stand-ins for the Android device plug-ins: LocalNotification (records what it schedules in
// Stubs.Plugins.Notifications) and ApplicationChrome (status/navigation bar state, kept only).
using UnityEngine;

public static class LocalNotification
{
    public static void ClearNotifications() => Stubs.Plugins.Notifications.Clear();

    public static int SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        CancelNotification(id);
        Stubs.Plugins.Notifications.Add((id, delayMs, title, message));
        Debug.Log("Notification stand-in: #" + id + " in " + delayMs + " ms: " + title + " " + message);
        return id;
    }

    public static void CancelNotification(int id) => Stubs.Plugins.Notifications.RemoveAll(n => n.id == id);
}

public static class ApplicationChrome
{
    public enum States { Visible, Hidden }

    public static States statusBarState { get; set; }
    public static States navigationBarState { get; set; }
}
