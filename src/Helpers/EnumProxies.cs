/*
 * Small enums for difficulty levels, completion states, challenge outcomes and animation kinds
 * used across the StarClub code.
 */
namespace Torrarex.Win10.StarClub.Helpers
{
	public enum Difficulty
	{
		None,
		Easy,
		Medium,
		Hard,
		Expert
	}

	public enum State
	{
		NotCompleted,
		Completed,
		CompletedWithOutAnimation
	}

	public enum ChallengeState
	{
		Cancelled,
		Completed,
		Failed
	}

	public enum AnimationType
	{
		EarningAnimation,
		UnlockingAnimation,
		Stripe
	}
}
