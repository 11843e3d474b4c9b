/*
 * Data contract "PMChallenge" for one challenge definition, using the same pattern of a lazily
 * created validator notified by each validated setter. ChallengeData is not set by the constructor
 * and stays null until it is assigned or deserialized, while UserChallengeProgress reads its
 * Difficulty and Completed values.
 */
using System;
using System.Runtime.Serialization;
using Torrarex.Win10.Core.Utils;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract(Name = "PMChallenge")]
    public class StarClubChallenge : IValidateProperties
    {
        [DataMember(Name = "ID")]
        [MustBe]
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                Validator.NofifyPropertySet("Id");
            }
        }

        [DataMember]
        public string ImgPath { get; set; }

        [DataMember]
        [MustBe]
        public int PriceOfUnlocking
        {
            get
            {
                return _priceOfUnlocking;
            }

            set
            {
                _priceOfUnlocking = value;
                Validator.NofifyPropertySet("PriceOfUnlocking");
            }
        }

        [DataMember]
        [MustBe]
        public int CompleteBonus
        {
            get
            {
                return _completeBonus;
            }

            set
            {
                _completeBonus = value;
                Validator.NofifyPropertySet("CompleteBonus");
            }
        }

        [DataMember]
        [MustBe]
        public ChallengeData ChallengeData
        {
            get
            {
                return _challengeData;
            }

            set
            {
                _challengeData = value;
                // ChallengeData is a validated property, so replacing it is reported to the
                // validator like any other validated field.
                Validator.NofifyPropertySet("ChallengeData");
            }
        }

        private EntityPropertiesValidator _validator;

        /// <summary>
        /// Created on first access, so a deserialized instance gets a validator even though no
        /// constructor ran.
        /// </summary>
        public EntityPropertiesValidator Validator => _validator ?? (_validator = new EntityPropertiesValidator(this));

        private string _id;

        private int _priceOfUnlocking;

        private int _completeBonus;

        private ChallengeData _challengeData;

        /// <summary>
        /// Gives a new challenge a GUID Id and zero price and bonus, then calls Invalidate after
        /// those setters have run.
        /// </summary>
        public StarClubChallenge()
        {
            ImgPath = string.Empty;
            PriceOfUnlocking = 0;
            Id = Guid.NewGuid().ToString();
            CompleteBonus = 0;
            Validator.Invalidate();
        }
    }
}
