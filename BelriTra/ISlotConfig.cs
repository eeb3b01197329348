namespace BelriTra
{
	// a slot field definition
	// define the number of reels and paylines
	public interface ISlotConfig : ISlotField, ISlotVisualConfig, IJsonSerializable
	{
		// interface methods
		bool IsFeaturePresent(SlotFeatureId featureId);

		/// <summary>
		/// Chooses a starting bet index from Bets that suits the player's balance.
		/// </summary>
		int GetDefaultBetIndex(long balance);

		/// <summary>
		/// Gives fixed reel stops for a given spin index, used to script the result of a spin.
		/// </summary>
		int[] GetScriptedOutcome(ulong spinIndex);

		void ResetToDefaults();

		// interface properties
		string Name { get; }

		string Summary { get; }

		/// <summary>
		/// Tells whether more than one payline is in play, which shapes how line bets and wins are
		/// shown.
		/// </summary>
		bool IsMultiline { get; }

		long[] Bets { get; }

		/// <summary>
		/// Payout at or above this level is what lets anticipation effects run.
		/// </summary>
		int MinAnticipationPayout { get; }

		/// <summary>
		/// Caps how many respins may chain in a row.
		/// </summary>
		int MaxRespinCount { get; }

		ISlotReel[] Reels { get; }

		ISlotBonusWheel BonusWheel { get; }

		ISlotPaytable Paytable { get; }

		ISlotSymbolCollection Symbols { get; }

		/// <summary>
		/// The config is its own visual config.
		/// </summary>
		ISlotVisualConfig VisualConfig => this;
	}
}
