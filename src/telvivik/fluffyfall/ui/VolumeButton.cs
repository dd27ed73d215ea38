/*
 * Cycles a button through the sound levels, using each level's integer value as its state index.
 */
using System;

namespace telvivik.fluffyfall.ui
{
    public class VolumeButton : MultiStateButton<data.Settings.SoundLevel>
    {
        protected override data.Settings.SoundLevel GetNextState(data.Settings.SoundLevel state)
        {
            // Steps to the next enum value and wraps past the last; for example, with three
            // levels, 2 becomes (2+1)%3 = 0.
            return (data.Settings.SoundLevel)(((int)state + 1) % Enum.GetValues(typeof(data.Settings.SoundLevel)).GetLength(0));
        }

        protected override int GetStateIndex(data.Settings.SoundLevel state)
        {
            return (int)state;
        }
    }
}
