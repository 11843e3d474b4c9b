/*
 * Data contract "PMPack" for a pack definition with validated properties. Each validated setter
 * stores its value and then reports the property name to the lazily created validator. Challenges
 * exposes only the challenges whose own validator reports valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Torrarex.Win10.Core.Utils;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract(Name = "PMPack")]
    public class Pack : IValidateProperties
    {
        /// <summary>
        /// Created on first use by the Validator getter. The serializer does not run the
        /// constructor, so after deserialization the first setter call creates it.
        /// </summary>
        private EntityPropertiesValidator _validator;

        private string _id;

        private string _name;

        private int _priceOfUnlocking;

        private int _completeBonus;

        private List<StarClubChallenge> _challenges;

        private string _digitNamePack;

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
                // Every validated setter follows this pattern: store the value, then report the
                // property name to the validator.
                Validator.NofifyPropertySet("Id");
            }
        }

        [DataMember]
        [MustBe(IsCritical = false)]
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                Validator.NofifyPropertySet("Name");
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
        public List<StarClubChallenge> PMChallenges
        {
            get
            {
                return _challenges;
            }

            set
            {
                _challenges = value;
                Validator.NofifyPropertySet("PMChallenges");
            }
        }

        /// <summary>
        /// Builds a new filtered list on each read, so adding to it does not change PMChallenges.
        /// It returns null when PMChallenges is null.
        /// </summary>
        public List<StarClubChallenge> Challenges
        {
            get
            {
                return PMChallenges != null ? PMChallenges.Where(x => x.Validator.IsValid).ToList() : null;
            }
        }

        [DataMember]
        public int SentientId { get; set; }

        [DataMember]
        [MustBe(IsCritical = false)]
        public string DigitNamePack
        {
            get
            {
                return _digitNamePack;
            }

            set
            {
                _digitNamePack = value;
                Validator.NofifyPropertySet("DigitNamePack");
            }
        }

        public EntityPropertiesValidator Validator
        {
            // Lazily creates the validator, so it works both for constructed and for deserialized
            // instances.
            get { return _validator ?? (_validator = new EntityPropertiesValidator(this)); }
        }

        /// <summary>
        /// The defaults go through the validated setters, and Invalidate runs only after all of
        /// them are set. Id and Name each get a fresh GUID string, so two new packs never share an
        /// Id.
        /// </summary>
        public Pack()
        {
            ImgPath = string.Empty;
            PriceOfUnlocking = 0;
            Id = Guid.NewGuid().ToString();
            Name = Guid.NewGuid().ToString();
            PMChallenges = new List<StarClubChallenge>();
            CompleteBonus = 0;
            DigitNamePack = string.Empty;
            Validator.Invalidate();
        }
    }
}
