// Stand-in for the tween library's enums (Holoville.HOTween EaseType, UpdateType, LoopType, TweenType).
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseOutExpo,
		EaseOutElastic
	}

	public enum UpdateType
	{
		Update,
		LateUpdate,
		FixedUpdate,
		TimeScaleIndependentUpdate
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum TweenType
	{
		To,
		From
	}
}
