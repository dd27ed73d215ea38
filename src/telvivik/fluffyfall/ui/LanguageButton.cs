/*
 * Cycles through the Settings.Language values in numeric order and wraps around, so with three
 * languages value 2 goes to 0; the state index is the enum's integer value.
 */
using telvivik.fluffyfall.data;
using System;

namespace telvivik.fluffyfall.ui {
    public class LanguageButton : MultiStateButton<Settings.Language>
    {
        protected override Settings.Language GetNextState(Settings.Language state)
        {
            return (Settings.Language)(((int)state + 1) % Enum.GetValues(typeof(Settings.Language)).GetLength(0));
        }

        protected override int GetStateIndex(Settings.Language state)
        {
            return (int)state;
        }
    }

}
