namespace BelriTra
{
    /// <summary>
    /// SoundController creates one audio source per member, so each new member adds a source;
    /// ReelSpin, ReelSpin_02, ReelSpin_03, ReelSpinBonus, ReelAnticipation and BonusWheelSpin loop.
    /// </summary>
    public enum SlotSoundId
    {
        /// <summary>
        /// Implicit numbering from 0; reordering changes the stored value of every member after it.
        /// </summary>
        ReelSpinInitiate = 0,  // needed
        ReelSpin,              // needed
        ReelSpin_02,           // needed
        ReelSpin_03,           // needed
        ReelSpinBonus,         // needed
        ReelSpinBonusEnd,      // needed

        ReelStopBonusWin,      // needed
        ReelStopBonus,         // needed/SlotSound/Slot_Sound (83)
        ReelStop,              // needed
        ReelStopWild_01,       // needed
        ReelStopWild_02,       // needed
        ReelStopWild_03,       // needed
        ReelStopWild_04,       // needed
        ReelStopWild_05,       // needed

        ReelAnticipation,      // needed
        ReelNudge,             // needed

        BonusAdd,              // needed/SlotSound/Slot_Sound (96) - spawn symbol music (BonusAdd)

        VariableWildChange,    // needed
        VariableWildResolve,   // needed

        BonusWheelEnding,      // needed
        BonusWheelEnding_02,   // needed
        BonusWheelEnding_03,   // needed
        BonusWheelEnding_04,   // needed

        BonusWheelSpin,        // needed

        FreeSpinsTriggered,
        SpinButtonPressed,
        WheelSpinStart,
        // Tease1 + n is played for the n-th tease, so these stay consecutive.
        Tease1, Tease2, Tease3, Tease4, Tease5, Tease6
    }
}
