/*
 * Serializable gamepad buttons with explicit values 0 to 11 and None at 12, so stored numbers stay
 * fixed even if members move.
 */
namespace CysaTra.Inputs
{
	[System.Serializable]
	public enum InputGamepadButton
	{
		Action = 0,
		Back = 1,
		Menu = 2,
		AltAction = 3,
		Start = 4,
		Select = 5,
		LB = 6,
		RB = 7,
		LT = 8,
		RT = 9,
		LeftStickClick = 10,
		RightStickClick = 11,
		None = 12
	}
}
