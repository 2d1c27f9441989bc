/*
 * A serializable holder for a shake's duration, amplitude and period. The constructor sets all
 * three in that order. Unity can serialize it as a field of an asset or component.
 */
using System;

[Serializable]
public class ShakeParams
{
	public float Duration;
	public float Amplitude;
	public float Period;

	public ShakeParams(float duration, float amplitude, float period)
	{
		Duration = duration;
		Amplitude = amplitude;
		Period = period;
	}
}
