/*
 * Declares symbol tags; Up and Down alias NudgeUp (1) and NudgeDown (2).
 */
namespace BelriTra
{
	public enum SymbolTagId
	{
		None = 0,
		NudgeUp,
		NudgeDown,
		VariableWild,
		VariableWildSimple,
		Bonus,
		Helper,
		Transient,
		ReelsSpinGreyBackground,
		Up = NudgeUp,
		Down = NudgeDown
	}
}
