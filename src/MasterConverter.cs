/*
 * Converts compact position strings and numeric-keypad digits into map coordinates, room cells and
 * rotation angles. Every method is static and stateless apart from the angle table filled once by
 * the static constructor.
 */
using System;
using UnityEngine;

public struct MapPosition
{
	public Vector2 pos;

	public float scale;

	public MapPosition(Vector2 pos, float scale)
	{
		this.pos = pos;
		this.scale = scale;
	}
}

public static class MasterConverter
{
	/// <summary>
	/// Angle per keypad digit, indexed by the digit itself; entries 0 and 5 are left at 0.
	/// </summary>
	private static readonly float[] rots;

	static MasterConverter()
	{
		float[] array = new float[10];
		array[1] = 225f;
		array[2] = 180f;
		array[3] = 135f;
		array[4] = 270f;
		array[6] = 90f;
		array[7] = 315f;
		array[8] = 360f;
		array[9] = 45f;
		MasterConverter.rots = array;
	}

	/// <summary>
	/// Expects three underscore-separated integers, with the third read as a percentage:
	/// "120_-40_150" gives pos (120, -40) and scale 1.5.
	/// </summary>
	public static MapPosition StrToMapPosition(string position)
	{
		char[] separator = new char[]
		{
			'_'
		};
		string[] array = position.Split(separator);
		return new MapPosition(new Vector2((float)int.Parse(array[0]), (float)int.Parse(array[1])), int.Parse(array[2]) / 100f);
	}

	public static RoomPosition StrToRoomPosition(string position)
	{
		// Upper-casing lets lower-case input match the letter checks below.
		position = position.ToUpper();
		if (position[0] == 'L')
		{
			// Only the second character is read as the row digit, giving row 6 minus that digit,
			// so "L2" becomes (-2, 4).
			return new RoomPosition(-2, -(position[1] - '0' - 6));
		}
		if (position[0] == 'R')
		{
			return new RoomPosition(7, -(position[1] - '0' - 6));
		}
		// Letters map to columns from 'A' = 0, so "C2" becomes (2, 4).
		return new RoomPosition((int)(position[0] - 'A'), -(position[1] - '0' - 6));
	}

	public static bool IsTalkPosition(string position)
	{
		if (position.Length != 2)
		{
			return false;
		}
		char c = position[0];
		// Unlike StrToRoomPosition, this check is case-sensitive.
		if (c != 'A' && c != 'B' && c != 'C' && c != 'D' && c != 'E' && c != 'F' && c != 'L' && c != 'R')
		{
			return false;
		}
		char c2 = position[1];
		return char.IsDigit(c2);
	}

	public static float TenKeyToDirection(char tenKey)
	{
		if (char.IsDigit(tenKey))
		{
			return MasterConverter.TenKeyToDirection((int)(tenKey - '0'));
		}
		// Any non-digit character falls back to index 0, which yields 0.
		return MasterConverter.TenKeyToDirection(0);
	}

	public static float TenKeyToDirection(int tenKey)
	{
		// Indexing uses the value modulo 10, so 12 reads entry 2 and gives 180, and 8 gives 360.
		return MasterConverter.rots[tenKey % 10];
	}
}
