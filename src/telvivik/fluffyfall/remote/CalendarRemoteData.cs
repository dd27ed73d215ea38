/*
 * Remote model with a single boolean, CanDoubleCalendarReward, which defaults to false.
 */
using quarefen.core.remote;

namespace telvivik.fluffyfall.remote
{
    public class CalendarRemoteData : RemoteModel
    {
        public bool CanDoubleCalendarReward;
    }
}
