/*
 * Sorts pages into training, debrief, landing or any other page.
 */
namespace NeoNatalie.Live.Pages
{
    public enum PageType
    {
        Training,
        Debrief,
        Landing,
        Other
    }
}
