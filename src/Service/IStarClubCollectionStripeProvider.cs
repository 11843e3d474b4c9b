/*
 * Loads and saves per-collection stripe flags, and lets callers query or drop one by id.
 */
using System.Threading.Tasks;

namespace Torrarex.Win10.StarClub.Service
{
    public interface IStarClubCollectionStripeProvider
    {
        Task LoadDataAsync();
        Task SaveDataAsync();

        bool HasStripe(string collectionId);
        void DropStripe(string collectionId);
    }
}
