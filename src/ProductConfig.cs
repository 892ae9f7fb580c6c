/*
 * Keeps a scene-wide list of product configurations behind a static Instance. Queries filter that
 * list by product type and by the Used flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elnetec;

public class ProductConfig : MonoBehaviour
{
	/// <summary>
	/// The default type filter for GetConfigs when the caller passes no types.
	/// </summary>
	public static ProductType[] AllTypes = new [] {
		ProductType.Battery, 
		ProductType.Cardboard,
		ProductType.Combustible,
		ProductType.Compost,
		ProductType.Glass,
		ProductType.GlassColored,
		ProductType.Metal,
		ProductType.Paper,
		ProductType.Plastic
	};

	[Serializable]
	public struct Config
	{
		public string Identifier;
		public Sprite Sprite;
		public ProductType Type;
		public bool Used;
		public GameObject BadgeBookPrefab;
	}

	public Config[] Configs = new Config[0];
	public static ProductConfig Instance { get; private set; }

	/// <summary>
	/// The first enabled instance becomes Instance. Any later one destroys its whole GameObject.
	/// </summary>
	private void OnEnable()
	{
		if (Instance == null || Instance == this)
		{
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Lazy iterator: filtering runs when the caller enumerates, in Configs order. For example,
	/// types {Glass} with used false yields only Glass configs whose Used is false. A null used
	/// value skips the Used check.
	/// </summary>
	public IEnumerable<Config> GetConfigs(IEnumerable<ProductType> types = null, bool? used = null)
	{
		if (types == null)
		{
			types = AllTypes;
		}
		foreach (Config config in Configs)
		{
			if (types.Contains(config.Type))
			{
				if (!used.HasValue || config.Used == used.Value)
				{
					yield return config;
				}
			}
		}
	}
}
