/*
 * Per-user progress for one world, serialized as "PMWorld" with packs under "PMPacks".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.Models
{
	[DataContract(Name = "PMWorld")]
	public class UserWorldProgress
	{
		[DataMember(Name="ID")]
		public string Id { get; set; }

		[DataMember]
		public int CompleteBonus { get; set; }

		[DataMember]
		public State State { get; set; }

		[DataMember]
		public bool LockedAtBeginning { get; set; }

		[DataMember(Name = "PMPacks")]
		public List<UserPackProgress> Packs { get; set; }
		[DataMember]
		public int PacksCount { get; set; }

		public UserWorldProgress()
		{
			Id = Guid.NewGuid().ToString();
			State = State.NotCompleted;
			Packs = new List<UserPackProgress>();
			LockedAtBeginning = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor for state and an empty pack list, then replaces
		/// the GUID Id with the world's Id.
		/// </summary>
		public UserWorldProgress(World world)
			: this()
		{
			Id = world.Id;
			LockedAtBeginning = world.PriceOfUnlocking > 0;
			// Uses the count of valid packs when World.Packs is non-null, and falls back to
			// PackAmount only when PMPacks is null.
			PacksCount = world.Packs != null ? world.Packs.Count : world.PackAmount;
		}
	}
}
