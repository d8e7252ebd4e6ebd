/*
 * Keeps a fixed-size array of IRankable entries that is loaded and saved through the
 * SerializationProvider in SaveData/Leaderboards under a file name chosen by the caller.
 * RetrieveData falls back to the legacy directory and moves a file found there to the current one.
 * A new entry replaces the lowest score only if it scores strictly higher, so the array never
 * grows. Saving sorts by Points, highest first. Most methods read infos, so RetrieveData or
 * SetInfos must run first.
 */
using System;

using Debug = UnityEngine.Debug;
using Briralio;

public class Leaderboard<T> where T : class, IRankable
{
	private T[] infos;
	public const string DIRECTORY = "Leaderboards";
	private const string VERSION_DIR = "Vanilla";
    private const string SAVE_DATA_DIR = "SaveData";
    private const string NO_NAME = "~";
    private const string LOG_TAG = "Leaderboard";

    private string GetLegacyLoadDirectory()
	{
        return GameManager.GetLegacyLoadDirectory(DIRECTORY);
	}

    private string GetLoadDirectory()
    {
        return GameManager.GetLoadDirectory(SAVE_DATA_DIR, DIRECTORY);
    }

    private string GetSaveDirectory()
    {
        return GameManager.GetSaveDirectory(SAVE_DATA_DIR, DIRECTORY);
    }

	public void RankData()
	{
		Comparison<T> comparison = (T a, T b) => 
		{
			// b is compared with a to get descending order. Array.Sort is not stable, so entries
			// with equal points may change places.
			return b.Points.CompareTo(a.Points);
		};
		Array.Sort<T>(infos, comparison);
	}

	public void SaveData(string fileName)
	{
		// Sorts before writing so the file is stored in rank order.
		RankData();
        ServiceLocator<SerializationProvider>.GetService().SerializeToFile<T[]>(infos, fileName, GetSaveDirectory(), true);
	}

	public bool RetrieveData(string fileName)
	{
        infos = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<T[]>(fileName, GetLoadDirectory());
		if(infos == null)
        {
            infos = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<T[]>(fileName, GetLegacyLoadDirectory());
            // Migrates a leaderboard found only in the legacy directory to the current save
            // directory.
            if(infos != null) SaveData(fileName);
        }
		if(infos != null) 
		{
            Debug.unityLogger.Log(LOG_TAG, GetPrintedList(fileName));
            return true;
		}
		return false;
	}

	public void SetInfos(T[] infos)
	{
		// Stores the caller's array itself, so later changes made through either reference are
		// shared.
		this.infos = infos;
	}

    public bool AttemptAddingRankable(T newRankable)
	{
		// For example, with points [50, 30, 30] and a new 40: the minimum is 30, the first 30 at
		// index 1 is replaced, giving [50, 40, 30]. A new 30 is rejected. With an empty array the
		// minimum stays Int32.MaxValue, so nothing is added.
		int minimumScore = Int32.MaxValue;
		for (int i = 0; i < infos.Length; i++)
		{
			if (minimumScore > infos[i].Points)
			{
				minimumScore = infos[i].Points;
			}
		}
		if (newRankable.Points <= minimumScore)
		{
			return false;
		}
		// The array is not re-sorted here; order is restored only by RankData or SaveData.
		for (int j = 0; j < infos.Length; j++)
		{
			if (infos[j].Points < newRankable.Points && infos[j].Points == minimumScore)
			{
				infos[j] = newRankable;
				return true;
			}
		}
		return false;
	}

	public int GetScoreSum()
	{
		int num = 0;
		for (int i = 0; i < infos.Length; i++)
		{
			num += infos[i].Points;
		}
		return num;
	}

    /// <summary>
    /// Uses the same test as AttemptAddingRankable without changing anything, so the two answer
    /// alike for the same entry.
    /// </summary>
    public bool IsHighscore(T newRankable)
	{
		int minimumScore = Int32.MaxValue;
		for (int i = 0; i < infos.Length; i++)
		{
			if (minimumScore > infos[i].Points)
			{
				minimumScore = infos[i].Points;
			}
		}
		for (int j = 0; j < infos.Length; j++)
		{
			if (infos[j].Points < newRankable.Points && infos[j].Points == minimumScore)
			{
				return true;
			}
		}
		return false;
	}

	public T[] GetAllInfo()
	{
		return infos;
	}

	public T GetByName(string name)
	{
		// Returns the first exact name match, or null if there is none.
		return Array.Find<T>(infos, (T r) => { return r.Name == name; });
	}

	private bool IsLowerScore(int score)
	{
		for (int i = 0; i < infos.Length; i++)
		{
			if (infos[i].Points < score)
			{
				return true;
			}
		}
		return false;
	}

	public string GetPrintedList()
	{
		string printedValue = string.Empty;
		for (int i = 0; i < infos.Length; i++)
		{
			// Ranks are array positions counted from 1, so they match points only after sorting,
			// for example "\n•(1) ~: 50".
			printedValue += string.Format ("\n•({0}) {1}: {2}", (i+1).ToString (), infos [i].Name, infos [i].Points);
		}
		return printedValue;
	}

	private string GetPrintedList(string fileName)
	{
		string printedValue = string.Format ("{0}:", fileName);
		for (int i = 0; i < infos.Length; i++)
		{
			printedValue += string.Format ("\n•({0}) {1}: {2}", (i+1).ToString (), infos [i].Name, infos [i].Points);
		}
		return printedValue;
	}

	private bool IsUnrankedName(string s)
	{
		// An empty name or the NO_NAME marker "~" counts as unranked.
		return s.IsNullOrEmpty() || s == NO_NAME;
    }
}
