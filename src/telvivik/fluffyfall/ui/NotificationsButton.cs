/*
 * Cycles through the Settings.Notifications values in numeric order, wrapping to the first, and
 * uses each value's number as its list index.
 */
using System;
using telvivik.fluffyfall.data;

namespace telvivik.fluffyfall.ui
{
    public class NotificationsButton : MultiStateButton<Settings.Notifications>
    {
        protected override Settings.Notifications GetNextState(Settings.Notifications state)
        {
            // This relies on the values running 0 to n-1. With three values, 2 goes to (2 + 1) % 3
            // = 0.
            return (Settings.Notifications)(((int)state + 1) % Enum.GetValues(typeof(Settings.Notifications)).GetLength(0));
        }

        protected override int GetStateIndex(Settings.Notifications state)
        {
            return (int)state;
        }
    }
}
