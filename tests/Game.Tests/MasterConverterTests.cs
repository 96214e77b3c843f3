/*
 * Checks how MasterConverter turns master-data strings into positions and directions: room
 * letter-and-number codes into x/y and an upper-cased source string, underscore-separated map
 * values into a position and a scale, and ten-key digits into angles.
 */
using UnityEngine;
using Xunit;

public class MasterConverterTests
{
	[Fact]
	public void RoomPositionColumnsAndRowsFollowTheMapLetters()
	{
		RoomPosition c2 = MasterConverter.StrToRoomPosition("c2");
		Assert.Equal(2, c2.x);
		Assert.Equal(4, c2.y);
		Assert.Equal(-2, MasterConverter.StrToRoomPosition("L3").x);
		Assert.Equal(7, MasterConverter.StrToRoomPosition("R3").x);
		Assert.Equal("C2", c2.src);
	}

	[Fact]
	public void MapPositionScaleIsAPercentage()
	{
		// The third value is a percentage: 150 gives a scale of 1.5.
		MapPosition p = MasterConverter.StrToMapPosition("120_-40_150");
		Assert.Equal(new Vector2(120f, -40f), p.pos);
		Assert.Equal(1.5f, p.scale);
	}

	[Fact]
	public void TenKeyGivesTheDirectionOfTheKeypad()
	{
		// Both a character and a plain number are accepted, and an unknown key gives 0 degrees.
		Assert.Equal(90f, MasterConverter.TenKeyToDirection('6'));
		Assert.Equal(225f, MasterConverter.TenKeyToDirection(1));
		Assert.Equal(0f, MasterConverter.TenKeyToDirection('x'));
		Assert.True(MasterConverter.IsTalkPosition("L1"));
		Assert.False(MasterConverter.IsTalkPosition("G1"));
	}
}
