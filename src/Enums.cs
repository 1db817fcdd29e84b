/*
 * Integer-valued enums for the app build type, water quality tiers, Chartboost click errors, level
 * types and status bar behavior, plus analytics record status, log level and gender.
 */
using ChartboostSDK;
using UnityEngine;

public enum AppType
{
	GooglePlay_iOsFree = 0,
	Amazon_iOsFull = 1
}

public enum WaterQuality
{
	/// <summary>
	/// Quality values rise from Low at 0 to High at 2.
	/// </summary>
	High = 2,
	Medium = 1,
	Low = 0
}

namespace ChartboostSDK
{
	public enum CBClickError
	{
		UriInvalid = 0,
		UriUnrecognized = 1,
		AgeGateFailure = 2,
		Internal = 3
	}

	public enum CBLevelType
	{
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA = 2,
		CHARACTER_LEVEL = 3,
		OTHER_SEQUENTIAL = 4,
		OTHER_NONSEQUENTIAL = 5
	}

	public enum CBStatusBarBehavior
	{
		Ignore = 0,
		RespectButtons = 1,
		Respect = 2
	}
}

namespace Analytics
{
	public enum EventRecordStatus
	{
		Failed = 0,
		Recorded = 1,
		UniqueCountExceeded = 2,
		ParamsCountExceeded = 3,
		LogCountExceeded = 4,
		LoggingDelayed = 5
	}

	public enum LogLevel
	{
		None = 0,
		CriticalOnly = 1,
		Debug = 2,
		All = 3
	}

	public enum UserGender
	{
		None = 0,
		Male = 1,
		Female = 2
	}
}

