/*
 * Tracks time-gated ad rewards and a game boost counter, storing all state through DataMaskManager
 * under string keys. Each timed feature keeps a start tick under its key and a 0/1 flag under
 * key+"_ACTIVE". The Activate methods write both, the Check*Reset methods clear the flag once its
 * window has passed, and the Is*Waiting methods read it. Windows are fixed-length slots counted
 * from local midnight. The game boost keeps used and allowed counts in fields, mirrored under the
 * _CUR and _MAX keys.
 */
using UnityEngine;

public class DailyManager
{
	private string LAST_SESSION = "LAST_SESSION";

	private string DAILY_CAMPAIGN = "DAILY_CAMPAIGN";
	private string DAILY_ENDLESS = "DAILY_ENDLESS";
	private string DAILY_BOSS = "DAILY_BOSS";

	private string DAILY_MULTIADS = "DAILY_MULTIADS";
	private float DM_HOURS = 22f;

	private string DAILY_ADS = "DAILY_ADS";
	private float DA_HOURS = 0.5f;

	private string DAILY_BOOST = "DAILY_BOOST";
	private float DB_HOURS = 6f;

	private string DAILY_GAME_BOOST = "DAILY_GAME_BOOST";
	/// <summary>
	/// Holds 3 only until GetGameBoostWillReset reloads it from storage; ResetGameBoost writes 3
	/// back.
	/// </summary>
	private int MAX_GAMES = 3;
	private int CURRENT_GAMES = 0;

	private static DailyManager _instance = null;
	/// <summary>
	/// Created lazily on first access and then reused for every later call.
	/// </summary>
	public static DailyManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new DailyManager();
				_instance.init();
			}

			return _instance;
		}
	}

	public void init()
	{

	}

	public bool DidDailyCampaign()
	{
		return false;
	}

	public bool DidDailyEndless()
	{
		return false;
	}

	public bool DidDailyBoss()
	{
		return false;
	}

	/// <summary>
	/// Clears key+"_ACTIVE" once the slot containing now starts at least one window length after
	/// the stored start hour.
	/// </summary>
	private void checkDailyReset( string key, float hours )
	{
		System.DateTime today = System.DateTime.Today;
		System.DateTime nowTime = System.DateTime.Now;
		System.DateTime nexDailyTime = System.DateTime.Today;
		float hourDiff = 0;

		string startTick = DataMaskManager.GetDecryptedString( key, "null" );
		if( startTick.Equals( "null" ) )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( key, startTick );
		}

		System.DateTime startTime = new System.DateTime( long.Parse( startTick ) );
		// Only the day of year is compared, so a start from an earlier day is replaced by today's
		// midnight.
		if( startTime.DayOfYear != today.DayOfYear )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( key, startTick );

			startTime = new System.DateTime( long.Parse( startTick ) );
		}

		// Steps from midnight in slots of the given length and keeps the offset of the last slot
		// before now. For example, with 0.5 hours, start 10:00 and now 11:10, the last slot is
		// 11:00, so hourDiff is 1. today.Hour is always 0 because Today is midnight. At exactly
		// midnight the loop does not run and hourDiff stays 0.
		while( nowTime.Ticks > nexDailyTime.Ticks )
		{
			hourDiff = today.Hour + nexDailyTime.Hour + nexDailyTime.Minute / 60f - startTime.Hour - startTime.Minute / 60f;
			nexDailyTime = nexDailyTime.AddHours( hours );
		}

		if( hourDiff >= hours )
		{
			DataMaskManager.SetEncryptedInt( key+"_ACTIVE", 0 );
		}
	}

	private void activateDaily( string key, float hours )
	{	
		System.DateTime nowTime = System.DateTime.Now;
		System.DateTime nexDailyTime = System.DateTime.Today;

		// Stores the last slot boundary before now as the new start. With 0.5 hours at 11:10 it
		// stores 11:00 and logs 11:30. With 22 hours it stores midnight and logs 22:00.
		while( nowTime.Ticks > nexDailyTime.Ticks )
		{
			DataMaskManager.SetEncryptedString( key, nexDailyTime.Ticks.ToString() );
			nexDailyTime = nexDailyTime.AddHours( hours );
		}

		DataMaskManager.SetEncryptedInt( key+"_ACTIVE", 1 );
		Trace.Log( "Next Daily "+key+" will be on "+nexDailyTime.ToLongDateString() );
	}

	private bool isDailyActive( string key )
	{
		return ( DataMaskManager.GetDecryptedInt( key+"_ACTIVE", 0 ) == 1 );
	}

	/// <summary>
	/// Returns the stored start plus the window, minus now. For example, start 11:00, 0.5 hours and
	/// now 11:10 give 20 minutes. The result goes negative once the window has passed.
	/// </summary>
	private System.TimeSpan dailyTimeLeft( string key, float hours )
	{
		System.DateTime today = System.DateTime.Today;
		System.DateTime nowTime = System.DateTime.Now;
		
		string startTick = DataMaskManager.GetDecryptedString( key, "null" );
		if( startTick.Equals( "null" ) )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( key, startTick );
		}
		
		System.DateTime startTime = new System.DateTime( long.Parse( startTick ) );

		startTime = startTime.AddHours( hours );
		return startTime - nowTime;
	}

	/// <summary>
	/// Returns the stored start as fractional hours, so 11:30 gives 11.5. A start from another day
	/// is first reset to today's midnight, which returns 0.
	/// </summary>
	private float getLastDailyHour( string key )
	{
		System.DateTime today = System.DateTime.Today;
		
		string startTick = DataMaskManager.GetDecryptedString( key, "null" );
		if( startTick.Equals( "null" ) )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( key, startTick );
		}
		
		System.DateTime startTime = new System.DateTime( long.Parse( startTick ) );

		if( startTime.DayOfYear != today.DayOfYear )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( key, startTick );
			
			startTime = new System.DateTime( long.Parse( startTick ) );
		}
		
		return ( startTime.Hour + startTime.Minute / 60f );
	}

	public void CheckHalfAdsReset()
	{
		checkDailyReset( DAILY_ADS, DA_HOURS );
	}

	public bool IsHalfAdsWaiting()
	{
		return isDailyActive( DAILY_ADS );
	}

	public void ActivateHalfAds()
	{
		activateDaily( DAILY_ADS, DA_HOURS );
	}

	public System.TimeSpan HalfAdsTimeLeft()
	{
		return dailyTimeLeft( DAILY_ADS, DA_HOURS );
	}

	public float GetLastHalfAdsHour()
	{
		return getLastDailyHour( DAILY_ADS );
	}

	/// <summary>
	/// Unlike checkDailyReset, this clears the flag only when the stored day differs from today,
	/// without using DM_HOURS.
	/// </summary>
	public void CheckMultiAdsReset()
	{
		System.DateTime today = System.DateTime.Today;

		string startTick = DataMaskManager.GetDecryptedString( DAILY_MULTIADS, "null" );
		if( startTick.Equals( "null" ) )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( DAILY_MULTIADS, startTick );
		}

		System.DateTime startTime = new System.DateTime( long.Parse( startTick ) );
		if( startTime.DayOfYear != today.DayOfYear )
		{
			startTick = today.Ticks.ToString();
			DataMaskManager.SetEncryptedString( DAILY_MULTIADS, startTick );
			DataMaskManager.SetEncryptedInt( DAILY_MULTIADS+"_ACTIVE", 0 );
		}
	}

	public bool IsMultiAdsWaiting()
	{
		return isDailyActive( DAILY_MULTIADS );
	}

	public void ActivateMultiAds()
	{
		activateDaily( DAILY_MULTIADS, DM_HOURS );
	}

	public System.TimeSpan MultiAdsTimeLeft()
	{
		return dailyTimeLeft( DAILY_MULTIADS, DM_HOURS );
	}

	public float GetLastMultiAdsHour()
	{
		return getLastDailyHour( DAILY_MULTIADS );
	}

	/// <summary>
	/// Reloads both counters from storage. The result is true when the allowance is used up or was
	/// never written, since a missing _MAX reads as 0.
	/// </summary>
	public bool GetGameBoostWillReset()
	{
		CURRENT_GAMES = DataMaskManager.GetDecryptedInt( DAILY_GAME_BOOST+"_CUR", 0 );
		MAX_GAMES = DataMaskManager.GetDecryptedInt( DAILY_GAME_BOOST+"_MAX", 0 );

		Debug.Log( CURRENT_GAMES+"/"+MAX_GAMES );
		Debug.Log( ( CURRENT_GAMES >= MAX_GAMES ).ToString()+" "+( MAX_GAMES == 0 ).ToString() );

		return( CURRENT_GAMES >= MAX_GAMES || MAX_GAMES == 0 );
	}

	public void ResetGameBoost()
	{
		CURRENT_GAMES = 0;
		MAX_GAMES = 3;

		DataMaskManager.SetEncryptedInt( DAILY_GAME_BOOST+"_CUR", CURRENT_GAMES );
		DataMaskManager.SetEncryptedInt( DAILY_GAME_BOOST+"_MAX", MAX_GAMES );
	}

	/// <summary>
	/// Reads the cached fields without reloading them, so it reflects storage only after
	/// GetGameBoostWillReset or ResetGameBoost has run.
	/// </summary>
	public int GetRemainingGameBoosts() 
	{ 
		return ( MAX_GAMES - CURRENT_GAMES );
	}
	
	public void ConsumeGameBoost() 
	{ 
		CURRENT_GAMES++;
		DataMaskManager.SetEncryptedInt( DAILY_GAME_BOOST+"_CUR", CURRENT_GAMES );
	}

	public int GetGameBoostHour() { return System.DateTime.Now.Hour; }
}
