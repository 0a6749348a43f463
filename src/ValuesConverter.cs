/*
 * Turns world and level numbers into level names, and beam colours into Unity colours.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Converts values.
/// </summary>
public static class ValuesConverter
{
	public static string LevelName(int world, int level)
	{
		// For example, world 2 and level 7 give "Level_2_7".
		return "Level_" + world + "_" + level;
	}

	public static string LevelName(KeyValuePair<int, int> level)
	{
		return LevelName(level.Key, level.Value);
	}

	public static Color GetColour(BeamColor beamColour)
	{
		switch (beamColour)
		{
		case BeamColor.COLOR1:
			return Color.yellow;
		case BeamColor.COLOR2:
			return Color.green;
		// Any beam colour other than the first two becomes white.
		default:
			return Color.white;
		}
	}
}
