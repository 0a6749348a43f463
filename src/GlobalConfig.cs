/*
 * Holds the names of the data tables and loads the achievements table.
 */
using UnityEngine;

public static class GlobalConfig {
	public const string VERSION = "1.0";
	/// <summary>
	/// Data tables under Resources/Data.
	/// </summary>
	public const string PURHASE_DB_PATH = "PurchaseItems";
	public const string TIMES_DB_PATH = "LevelTimes";
	public const string ACHIEVMENTS_DB_PATH = "Achievements";

	/// <summary>
	/// Loads again on every read; a missing asset, or one that is not a TextAsset, gives null.
	/// </summary>
	public static TextAsset achievmentsDB { get { return Resources.Load("Data/" + ACHIEVMENTS_DB_PATH) as TextAsset; } }
}
