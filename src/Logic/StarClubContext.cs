/*
 * Wraps the manager given at construction in a property that other classes cannot reassign.
 */
namespace Torrarex.Win10.StarClub.Logic
{
    public class StarClubContext : IStarClubContext
    {
        public IStarClubManager StarClubManager { get; private set; }

        public StarClubContext(IStarClubManager starClubManager)
        {
            StarClubManager = starClubManager;
        }
    }
}
