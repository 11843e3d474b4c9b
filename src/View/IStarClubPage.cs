namespace Torrarex.Win10.StarClub.View
{
    /// <summary>
    /// Marks the host's pages that belong to the club; while one is shown the manager reports
    /// IsOnStarClubPage.
    /// </summary>
    public interface IStarClubPage
    {
    }
}
