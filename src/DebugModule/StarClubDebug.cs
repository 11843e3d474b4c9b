/*
 * Declares an empty public class, with no members, in the debug namespace.
 */
using Torrarex.Win10.StarClub.Service;

namespace Torrarex.Win10.StarClub.DebugModule
{
    public class StarClubDebug
    {
    }
}
