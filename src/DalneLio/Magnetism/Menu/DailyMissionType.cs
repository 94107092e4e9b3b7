/*
 * The kinds of daily mission; the window gives ShareGame missions a Share button.
 */
namespace DalneLio.Magnetism.Menu
{
    public enum DailyMissionType
    {
        WatchAds,
        ShareGame,
        CompleteDayNewSection,
        CompleteNightNewSection,
        CompleteAllMission,
        FinishSections
    }
}
