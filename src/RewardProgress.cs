/*
 * Stores reward progress per product type in PlayerPrefs. Keys are formed as
 * "RewardProgress.<type>." plus a field name, and an Instance singleton holds the thresholds for
 * flowers and special counts.
 */
using System.Linq;
using UnityEngine;
using Elnetec;

public class RewardProgress : MonoBehaviour
{
	public int TrashNeededForNewFlower = 50;

	/// <summary>
	/// Counts of trash treated as special milestones. The debug flag scales these values down in
	/// OnEnable.
	/// </summary>
	public int[] SpecialNumbers = new [] {10, 20, 30, 40};
	public int[] ExtraSpecialNumbers = new [] {50};

	public static RewardProgress Instance { get; private set; }

	private void OnEnable()
	{
		if (Instance == null || Instance == this)
		{
			// The scaling runs only when no Instance exists yet, so re-enabling the same object
			// does not shrink the values again. With factor 5, 50 becomes 10 and {10, 20, 30, 40}
			// becomes {2, 4, 6, 8}.
			if (Instance == null && DebugFlags.LessTrashNeededForNewFlower)
			{
				float factor = 5F;
				SpecialNumbers = SpecialNumbers.Select(n => Mathf.RoundToInt(n/factor)).ToArray();
				ExtraSpecialNumbers = ExtraSpecialNumbers.Select(n => Mathf.RoundToInt(n/factor)).ToArray();
				TrashNeededForNewFlower = Mathf.RoundToInt(TrashNeededForNewFlower/factor);
			}
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public string GetPrefixForType(ProductType type)
	{
		// The type's ToString is used, so Glass gives "RewardProgress.Glass.".
		return string.Format("RewardProgress.{0}.", type);
	}

	public string GetKeyForSpotIndex(ProductType type, int spotIndex)
	{
		// Example: Glass with spot 3 gives "RewardProgress.Glass.SpotIndex.3.".
		return GetPrefixForType(type) + "SpotIndex." + spotIndex + ".";
	}

	public string GetKeyForNumberOfTrash(ProductType type)
	{
		return GetPrefixForType(type) + "NumberOfTrash";
	}

	public string GetKeyForNumberOfFlowers(ProductType type)
	{
		return GetPrefixForType(type) + "NumberOfFlowers";
	}

	public int GetNumberOfTrash(ProductType type)
	{
		return PlayerPrefs.GetInt(GetKeyForNumberOfTrash(type));
	}

	public void SetNumberOfTrash(ProductType type, int numberOfTrash)
	{
		PlayerPrefs.SetInt(GetKeyForNumberOfTrash(type), numberOfTrash);
	}

	/// <summary>
	/// Returns -1 when no prefab has been stored for that spot.
	/// </summary>
	public int GetIndexOfFlowerPrefab(ProductType type, int spotIndex)
	{
		return PlayerPrefs.GetInt(GetKeyForSpotIndex(type, spotIndex), -1);
	}

	public void SetIndexOfFlowerPrefab(ProductType type, int spotIndex, int prefabIndex)
	{
		PlayerPrefs.SetInt(GetKeyForSpotIndex(type, spotIndex), prefabIndex);
	}

	/// <summary>
	/// An unsaved count reads as 0.
	/// </summary>
	public int GetNumberOfFlowers(ProductType type)
	{
		return PlayerPrefs.GetInt(GetKeyForNumberOfFlowers(type));
	}

	public void SetNumberOfFlowers(ProductType type, int numberOfFlowers)
	{
		PlayerPrefs.SetInt(GetKeyForNumberOfFlowers(type), numberOfFlowers);
	}

	/// <summary>
	/// Uses "RewardProgress." plus the raw identifier, with 1 meaning achieved. Unsaved identifiers
	/// read as not achieved.
	/// </summary>
	public bool IsProductIdentifierAchieved(string productIdentifier)
	{
		return PlayerPrefs.GetInt("RewardProgress." + productIdentifier, 0) == 1;
	}

	public void SetProductIdentifierAchieved(string productIdentifier, bool achieved)
	{
		PlayerPrefs.SetInt("RewardProgress." + productIdentifier, achieved ? 1 : 0);
	}
}
