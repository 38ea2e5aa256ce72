/*
 * Checks two helpers without starting the game: uint128 bit flags and TimeHelper's time arithmetic
 * and formatting.
 */
using System;
using Xunit;

public class RulesTests
{
	[Fact]
	public void unlock_flags_keep_each_index_apart_across_words()
	{
		uint128 flags = new uint128();
		// Setting and then clearing 5 must leave the set indexes 37 and 127 intact, and 36 must
		// read false.
		flags.set_index( 37, true );
		flags.set_index( 127, true );
		flags.set_index( 5, true );
		flags.set_index( 5, false );
		Assert.True( flags.get_index( 37 ) );
		Assert.True( flags.get_index( 127 ) );
		Assert.False( flags.get_index( 5 ) );
		Assert.False( flags.get_index( 36 ) );
	}

	[Fact]
	public void saved_time_halves_give_back_the_difference_in_seconds()
	{
		TimeHelper.TimeStruct now = TimeHelper.get_current_time_struct();
		TimeHelper.TimeStruct midnight = TimeHelper.get_midnight_tomorrow();
		// Works out the expected value with DateTime from the same now struct, so both sides use
		// one instant.
		int expected = ( int )( DateTime.Today.AddDays( 1 ) - TimeHelper.get_date_time_from_time_struct( now ) ).TotalSeconds;
		Assert.Equal( expected, TimeHelper.get_time_difference_in_seconds( now, midnight ) );
		// 3725 seconds is 1 hour, 2 minutes and 5 seconds, formatted without padding.
		Assert.Equal( "1:2:5", TimeHelper.format_time( 3725 ) );
	}
}
