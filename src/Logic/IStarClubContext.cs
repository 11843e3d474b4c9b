/*
 * Gives access to the StarClub manager through a single property.
 */
namespace Torrarex.Win10.StarClub.Logic
{
	public interface IStarClubContext
	{
		IStarClubManager StarClubManager { get; }
	}
}
