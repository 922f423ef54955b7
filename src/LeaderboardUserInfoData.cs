/*
 * Stores a leaderboard user's Facebook id, name, rank and level as a value type and reads and
 * writes those four fields through PlayerPrefs under fixed keys. It also keeps a separate integer
 * flag that one scene can set before a scene change and another can read and clear afterwards.
 */
using UnityEngine;

/// <summary>
/// The data lives in properties and is persisted through PlayerPrefs.
/// </summary>
public struct LeaderboardUserInfoData
{
	private const string FACEBOOK_ID_PREF = "Pref_FacebookFriendsID";

	private const string FACEBOOK_NAME_PREF = "Pref_FacebookFriendsName";

	private const string FACEBOOK_RANK_PREF = "Pref_FacebookFriendsRank";

	private const string FACEBOOK_LEVEL_PREF = "Pref_FacebookFriendsLevel";

	private const string COLLECTION_OPEN_LEADERBOARDS_PREF = "CollectionOpenLoaderboardsPref";

	public string FacebookId { get; set; }

	public string FbUserName { get; set; }

	public int Rank { get; set; }

	public int Level { get; set; }

	/// <summary>
	/// Builds the struct with an object initializer and stores the arguments as given, with no
	/// checks.
	/// </summary>
	public static LeaderboardUserInfoData GetInstance(string faceBookId, string fbUserName, int rank, int level)
	{
		return new LeaderboardUserInfoData
		{
			FacebookId = faceBookId,
			FbUserName = fbUserName,
			Rank = rank,
			Level = level
		};
	}

	public static void SaveDataToPref(LeaderboardUserInfoData playerInfo)
	{
		PlayerPrefs.SetString(FACEBOOK_ID_PREF, playerInfo.FacebookId);
		PlayerPrefs.SetString(FACEBOOK_NAME_PREF, playerInfo.FbUserName);
		PlayerPrefs.SetInt(FACEBOOK_RANK_PREF, playerInfo.Rank);
		PlayerPrefs.SetInt(FACEBOOK_LEVEL_PREF, playerInfo.Level);
	}

	/// <summary>
	/// Returns the last saved values, or empty strings and zeros for any key that was never
	/// written, so a fresh install gives an all-default record instead of failing.
	/// </summary>
	public static LeaderboardUserInfoData LoadDataFromPref()
	{
		return new LeaderboardUserInfoData
		{
			FacebookId = PlayerPrefs.GetString(FACEBOOK_ID_PREF, string.Empty),
			FbUserName = PlayerPrefs.GetString(FACEBOOK_NAME_PREF, string.Empty),
			Rank = PlayerPrefs.GetInt(FACEBOOK_RANK_PREF, 0),
			Level = PlayerPrefs.GetInt(FACEBOOK_LEVEL_PREF, 0)
		};
	}

	public static void SavePrefForSceneChange()
	{
		PlayerPrefs.SetInt(COLLECTION_OPEN_LEADERBOARDS_PREF, 1);
	}

	public static void ClearPrefForSceneChange()
	{
		PlayerPrefs.SetInt(COLLECTION_OPEN_LEADERBOARDS_PREF, 0);
	}

	/// <summary>
	/// Returns true only when the stored flag is exactly 1. A missing key reads as 0, and any other
	/// stored number also gives false.
	/// </summary>
	public static bool PrefSetForSceneChange()
	{
		int prefValue = PlayerPrefs.GetInt(COLLECTION_OPEN_LEADERBOARDS_PREF, 0);
		if (prefValue == 1)
		{
			return true;
		}
		return false;
	}
}
