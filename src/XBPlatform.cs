/*
 * Static reporting calls for speedrun times, medal counts, game progress and session events. Every
 * method body is empty, so each call returns without any effect and its argument is ignored.
 */
using CysaTra.Main;
using UnityEngine;

public static class XBPlatform
{
	public static void SendStandardSpeedrunTime(long TimeMS)
	{
	}

	public static void SendEgoistSpeedrunTime(long TimeMS)
	{
	}

	public static void SendFullSpeedrunTime(long TimeMS)
	{
	}

	public static void SendBronzeMedalsCount(int TotalAmount)
	{
	}

	public static void SendSilverMedalsCount(int TotalAmount)
	{
	}

	public static void SendGoldMedalsCount(int TotalAmount)
	{
	}

	public static void SendPlatinumMedalsCount(int TotalAmount)
	{
	}

	public static void SendGameProgress(float ProgressPct)
	{
	}

	public static void SendSessionStart()
	{
	}

	public static void SendSessionPause()
	{
	}

	public static void SendSessionResume()
	{
	}
	public static void SendSessionStop()
	{
	}
	public static void SendCurrentLevel()
	{
	}
}
