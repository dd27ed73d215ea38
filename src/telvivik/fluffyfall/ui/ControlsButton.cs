/*
 * Steps a button through the control-setting values in order, wrapping back after the last.
 */
using telvivik.fluffyfall.data;

namespace telvivik.fluffyfall.ui
{
    public class ControlsButton : MultiStateButton<Settings.Control>
    {
        protected override Settings.Control GetNextState(Settings.Control state)
        {
            // Wraps by the value count, so with three values state 2 gives 0.
            return (Settings.Control)(((int)state + 1) % System.Enum.GetValues(typeof(Settings.Control)).GetLength(0));
        }

        protected override int GetStateIndex(Settings.Control state)
        {
            return (int) state;
        }
    }
}
