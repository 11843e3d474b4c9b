namespace Torrarex.Win10.StarClub.Service.CommunicateData
{
    /// <summary>
    /// This class stores Challenge specific data.
    /// </summary>
    public class ChallengeTransferDataSource
    {
        /// <summary>
        /// Plain carrier for one challenge entry of the setup; it has no validation and every
        /// member may be null.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        public string BackgroundPath { get; set; }
    }
}
