using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Name-based messages: PostNotification calls the method named like the notification on every
/// observer of that name through SendMessage, with the Notification as its argument.
/// A second add of the same observer is ignored; destroyed observers are dropped.
/// </summary>
public class NotificationCenter
{
    public class Notification
    {
        public Component sender;
        public string name;
        public Hashtable data;

        public Notification(Component sender, string name, Hashtable data)
        {
            this.sender = sender;
            this.name = name;
            this.data = data;
        }
    }

    static NotificationCenter defaultCenter = null;
    readonly Dictionary<string, List<Component>> _observers = new Dictionary<string, List<Component>>();

    public static NotificationCenter DefaultCenter
    {
        get
        {
            if (defaultCenter == null)
            {
                defaultCenter = new NotificationCenter();
            }
            return defaultCenter;
        }
    }

    public void AddObserver(Component observer, string name)
    {
        List<Component> list;
        if (!_observers.TryGetValue(name, out list))
        {
            list = new List<Component>();
            _observers.Add(name, list);
        }
        list.RemoveAll(o => o == null);
        if (!list.Contains(observer))
        {
            list.Add(observer);
        }
    }

    public void PostNotification(Component sender, string name)
    {
        PostNotification(sender, name, null);
    }

    public void PostNotification(Component sender, string name, Hashtable data)
    {
        List<Component> list;
        if (!_observers.TryGetValue(name, out list)) return;
        list.RemoveAll(o => o == null);
        Notification note = new Notification(sender, name, data);
        // A handler may add observers, so the list is copied first.
        foreach (Component observer in list.ToArray())
        {
            if (observer != null)
            {
                observer.SendMessage(name, note, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
