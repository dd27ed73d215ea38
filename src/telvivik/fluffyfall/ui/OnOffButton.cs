/*
 * Two-state toggle: On goes to Off and any other state to On, and each state's numeric value picks
 * its sprite and colours.
 */
using UnityEngine;
using UnityEngine.UI;
namespace telvivik.fluffyfall.ui
{
    public class OnOffButton : MultiStateButton<OnOff>
    {
        protected override OnOff GetNextState(OnOff state)
        {
            if (state == OnOff.On)
            {
                return OnOff.Off;
            }
            return OnOff.On;
        }

        protected override int GetStateIndex(OnOff state)
        {
            return (int)state;
        }
    }
}
