// Stand-in for Xamarin.Essentials.Vibration: records each vibration so the phone can report it.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        // Device output: the vibrations so far, oldest first; the phone may clear the list once it has shown them.
        public static List<TimeSpan> Vibrations { get; } = new List<TimeSpan>();

        public static void Vibrate(TimeSpan duration)
        {
            Vibrations.Add(duration);
        }
    }
}
