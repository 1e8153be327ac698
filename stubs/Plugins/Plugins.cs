// Stubs.Plugins: what the plug-in stand-ins (stubs/Plugins/) were given, kept for tests, and their engine-clock timer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
    public static class Plugins
    {
        // Analytics and Adjust events as text, in order ("Analytics ItemPurchase price=120 ...", "Adjust token revenue=120 JPY").
        public static readonly List<string> Events = new List<string>();
        // Local notifications scheduled and not cleared or cancelled.
        public static readonly List<(int id, long delayMs, string title, string message)> Notifications = new List<(int, long, string, string)>();
        // What was handed to the native share, in order.
        public static readonly List<(string text, string url, string imagePath)> Shares = new List<(string, string, string)>();
        // The last URL a WebViewObject loaded.
        public static string WebViewUrl;

        internal static void Record(string line)
        {
            Events.Add(line);
            Debug.Log(line);
        }

        // Runs action on a later frame, once at least `seconds` of unscaled engine time have passed.
        internal static void After(float seconds, Action action)
        {
            int frame = Time.frameCount;
            float due = Time.unscaledTime + seconds;
            Action tick = null;
            tick = () =>
            {
                if (Time.frameCount <= frame || Time.unscaledTime < due) return;
                Engine.OnFrame -= tick;
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            };
            Engine.OnFrame += tick;
        }
    }
}
