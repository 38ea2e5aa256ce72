/*
 * Measures elapsed seconds between dates and stores DateTime values as a TimeStruct. A TimeStruct
 * splits the 64-bit value from DateTime.ToBinary into two ints, which SaveSystem can hold as
 * integers. Every reader rebuilds the long from the halves and converts it back with
 * DateTime.FromBinary. get_timestamp_since_logon reads saved halves and formats the time since
 * then as hours, minutes and seconds.
 */
using System;
using UnityEngine;

public class TimeHelper : MonoBehaviour
{
	public static int get_time_difference_in_seconds( int old_year, int old_month, int old_day, int old_hour, int old_minutes, int old_seconds, int new_year, int new_month, int new_day, int new_hour, int new_minutes, int new_seconds )
	{
		DateTime old_time = new DateTime( old_year, old_month, old_day, old_hour, old_minutes, old_seconds );
		
		DateTime current_time = new DateTime( new_year, new_month, new_day, new_hour, new_minutes, new_seconds );
		// Fractional seconds are truncated toward zero, and the result is negative when the new
		// time is earlier. Invalid date parts make the DateTime constructor throw.
		return ( int )( current_time - old_time ).TotalSeconds;
	}

	public static int get_time_difference_in_seconds( int year, int month, int day, int hour, int minutes, int seconds )
	{
		DateTime old_time = new DateTime( year, month, day, hour, minutes, seconds );
		
		// Measures against the local clock.
		DateTime current_time = DateTime.Now;
		return( int )( current_time - old_time ).TotalSeconds;
	}

	public static int get_time_difference_in_seconds( TimeStruct binary_time )
	{
		// The low half is cast to uint so a negative int adds its 32-bit pattern instead of
		// borrowing from the high half. For example, bottom_half -1 adds 0xFFFFFFFF.
		long combined_time = ( ( long )binary_time.top_half << 32 ) + ( uint )binary_time.bottom_half;
		
		DateTime old_time = DateTime.FromBinary( combined_time );

		DateTime current_time = DateTime.Now;
		return( int )( current_time - old_time ).TotalSeconds;
	}

	public static int get_time_difference_in_seconds( TimeStruct binary_time, TimeStruct now_time )
	{
		long combined_time = ( ( long )binary_time.top_half << 32 ) + ( uint )binary_time.bottom_half;
		long current_combined_time = ( ( long )now_time.top_half << 32 ) + ( uint )now_time.bottom_half;
				
		DateTime old_time = DateTime.FromBinary( combined_time );
		
		DateTime current_time = DateTime.FromBinary( current_combined_time );
		return( int )( current_time - old_time ).TotalSeconds;
	}

	public static TimeStruct get_current_time_struct()
	{
		DateTime current_time = DateTime.Now;
		TimeStruct current_time_struct= new TimeStruct();
		// The top half keeps bits 32 to 63 and the bottom half the low 32 bits. The int cast may
		// make either negative, which the uint cast on read undoes.
		current_time_struct.top_half =( int)( current_time.ToBinary() >> 32 );
		current_time_struct.bottom_half = ( int )( current_time.ToBinary() & 0xFFFFFFFF );
		return current_time_struct;
	}

	public static DateTime get_date_time_from_time_struct( TimeStruct time )
	{
		long combined_time = ( ( long )time.top_half << 32 ) + ( uint )time.bottom_half;
		
		return DateTime.FromBinary( combined_time );
	}

	public static TimeStruct get_midnight_tomorrow()
	{
		// Start of the next local day.
		DateTime midnight_tonight = DateTime.Today.AddDays( 1 );
		TimeStruct midnight_tonight_time_struct= new TimeStruct();
		midnight_tonight_time_struct.top_half = ( int )( midnight_tonight.ToBinary() >> 32 );
		midnight_tonight_time_struct.bottom_half = ( int )( midnight_tonight.ToBinary() & 0xFFFFFFFF );
		return midnight_tonight_time_struct;
	}
	
	public static void print_time_struct( TimeStruct time, string name )
	{
		DateTime time_DateTime = get_date_time_from_time_struct( time );
	}

	public static string get_timestamp_since_logon()
	{
		TimeStruct time = new TimeStruct();

		time.top_half = SaveSystem.GetInt( "logon_top_half", 0 );
		time.bottom_half = SaveSystem.GetInt( "logon_bottom_half", 0 );

		// A zero in either saved half, including the default when nothing was saved, yields an
		// empty string.
		if( time.top_half != 0 && time.bottom_half != 0 ) 
		{
			int total_time = get_time_difference_in_seconds( time );
			return format_time( total_time );
		}
		return string.Empty;
	}

	public static string format_time( int in_seconds )
	{
		// No zero padding is added: 3725 seconds gives h=1, m=2, s=5, so "1:2:5".
		int session_h = Mathf.FloorToInt( ( ( float )in_seconds / 3600 ) );
		int session_m = Mathf.FloorToInt( ( ( float )( in_seconds - ( 3600 * session_h ) ) / 60 ) );
		int session_s = Mathf.FloorToInt( ( in_seconds - ( 3600 * session_h ) - 60 * session_m ) );
		return session_h + ":" + session_m + ":" + session_s;
	}

	public class TimeStruct
	{
		public int top_half;	
		public int bottom_half;

		public void copy( TimeStruct other )
		{
			top_half = other.top_half;
			bottom_half = other.bottom_half;
		}
	}
} 
