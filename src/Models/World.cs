using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Torrarex.Win10.Core.Utils;

namespace Torrarex.Win10.StarClub.Models
{
	[DataContract(Name = "PMWorld")]
	public class World : IValidateProperties
	{
		private EntityPropertiesValidator _validator;

		private string _id;

		private int _worldId;

		private string _name;

		private string _fileName;

		private int _priceOfUnlocking;

		private int _completeBonus;

		private List<Pack> _packs;

		private int _packAmount;

		private int _starAmount;

		private int _challengeAmount;

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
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

		/// <summary>
		/// Gets or sets the world id.
		/// </summary>
		/// <value>The world id.</value>
		[DataMember(Name = "WorldId")]
		[MustBe]
		public int WorldId
		{
			get
			{
				return _worldId;
			}

			set
			{
				_worldId = value;
				Validator.NofifyPropertySet("WorldId");
			}
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[DataMember]
		[MustBe]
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

		/// <summary>
		/// Gets or sets the name of the file.
		/// </summary>
		/// <value>The name of the file.</value>
		[DataMember]
		[MustBe]
		public string FileName
		{
			get
			{
				return _fileName;
			}

			set
			{
				_fileName = value;
				Validator.NofifyPropertySet("FileName");
			}
		}

		/// <summary>
		/// Gets or sets the img path.
		/// </summary>
		/// <value>The img path.</value>
		[DataMember]
		public string ImgPath { get; set; }

		/// <summary>
		/// Gets or sets the price of unlocking.
		/// </summary>
		/// <value>The price of unlocking.</value>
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

		/// <summary>
		/// Gets or sets the complete bonus.
		/// </summary>
		/// <value>The complete bonus.</value>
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

		/// <summary>
		/// Gets or sets the packs.
		/// </summary>
		/// <value>The packs.</value>
		[DataMember(Name = "PMPacks")]
		[MustBe]
		public List<Pack> PMPacks
		{
			get
			{
				return _packs;
			}

			set
			{
				_packs = value;
				Validator.NofifyPropertySet("PMPacks");
			}
		}

		public List<Pack> Packs
		{
			get
			{
				// The returned list is new on every read and holds only the packs whose validator
				// reports them valid.
				return PMPacks != null ? PMPacks.Where(x => x.Validator.IsValid).ToList() : null;
			}
		}

		/// <summary>
		/// Gets or sets the pack amount.
		/// </summary>
		/// <value>The pack amount.</value>
		[DataMember]
		[MustBe]
		public int PackAmount
		{
			get
			{
				return _packAmount;
			}

			set
			{
				_packAmount = value;
				Validator.NofifyPropertySet("PackAmount");
			}
		}

		/// <summary>
		/// Gets or sets the star amount.
		/// </summary>
		/// <value>The star amount.</value>
		[DataMember]
		[MustBe]
		public int StarAmount
		{
			get
			{
				return _starAmount;
			}

			set
			{
				_starAmount = value;
				Validator.NofifyPropertySet("StarAmount");
			}
		}

		/// <summary>
		/// Gets or sets the challenge amount.
		/// </summary>
		/// <value>The challenge amount.</value>
		[DataMember]
		[MustBe]
		public int ChallengeAmount
		{
			get
			{
				return _challengeAmount;
			}

			set
			{
				_challengeAmount = value;
				Validator.NofifyPropertySet("ChallengeAmount");
			}
		}

		/// <summary>
		/// Gets or sets the theme.
		/// </summary>
		/// <value>The theme.</value>
		[DataMember]
		public string Theme { get; set; }

		/// <summary>
		/// Gets or sets the sentient ID.
		/// </summary>
		/// <value>The sentient ID.</value>
		[DataMember]
		public int SentientId { get; set; }

		[DataMember]
		public CollectionGroup CollectionGroup { get; set; }

		/// <summary>
		/// Gets the validator.
		/// </summary>
		/// <value>The validator.</value>
		public EntityPropertiesValidator Validator
		{
			get { return _validator ?? (_validator = new EntityPropertiesValidator(this)); }
		}

		public World()
		{
			ImgPath = string.Empty;
			PriceOfUnlocking = 0;
			// Id defaults to an empty string, not a GUID as in Pack, so worlds without an Id all
			// share the same one.
			Id = string.Empty;
			Name = Guid.NewGuid().ToString();
			PMPacks = new List<Pack>();
			CompleteBonus = 0;
			PackAmount = 0;
			StarAmount = 0;
			Theme = string.Empty;
			ChallengeAmount = 0;
			CollectionGroup = new CollectionGroup();
			Validator.Invalidate();
		}
	}
}
