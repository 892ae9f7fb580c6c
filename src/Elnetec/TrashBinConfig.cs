/*
 * Holds the scene's single configuration for bin prefabs and flower prefabs. The first
 * TrashBinConfig to be enabled becomes Instance, and any later one destroys its GameObject. The
 * prefab lookups map a ProductType to a Resources path, adding the badge book postfix when asked,
 * and load it either synchronously or inside a coroutine.
 */
using System.Collections;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class TrashBinConfig : MonoBehaviour
    {
        public static TrashBinConfig Instance { get; private set; }
        
        public TrashBinPrefab[] Prefabs;

        public string BadgebookPrefabPostfix = "Badgebook";
        
        public GameObject[] SmallFlowerPrefabs;
        public GameObject[] MediumFlowerPrefabs;
        public GameObject[] BigFlowerPrefabs;
        [Header("Flowers")]
        public CurveAndDuration FlowerScaleUp;

        public UnityEvent OnFlowerScaleUp;

        [System.Serializable]
        public struct TrashBinPrefab
        {
            public ProductType Type;
            public string PrefabName;
        }

        /// <summary>
        /// Instance is not cleared when this component is disabled, so it keeps pointing here.
        /// </summary>
        void OnEnable()
        {
            if (Instance == null || Instance == this)
            {
                Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Any type other than Small or Medium gets the big flower array.
        /// </summary>
        public GameObject[] GetFlowerPrefabs(FlowerSpot.Type type)
        {
            if (type == FlowerSpot.Type.Small)
            {
                return SmallFlowerPrefabs;
            }

            if (type == FlowerSpot.Type.Medium)
            {
                return MediumFlowerPrefabs;
            }
            
            return BigFlowerPrefabs;
        }
        
        /// <summary>
        /// The search runs over the Prefabs of the current Instance, and the first entry with a
        /// matching type wins; a name of "X" with forBadgebook loads "XBadgebook" under the default
        /// postfix. Returns null when no entry matches.
        /// </summary>
        public GameObject TrashBinPrefabForType(ProductType type, bool forBadgebook = false)
        {
            foreach(var prefab in TrashBinConfig.Instance.Prefabs)
            {
                if (prefab.Type == type)
                {
                    var prefabName = prefab.PrefabName;
                    if (forBadgebook)
                    {
                        prefabName += BadgebookPrefabPostfix;
                    }

                    return Resources.Load<GameObject>(prefabName);
                }
            }

            return null;
        }
        
        /// <summary>
        /// Meant to be run as a coroutine; completed receives the loaded asset as a GameObject, or
        /// null if the asset is missing or not a GameObject. When no entry matches, completed is
        /// never called.
        /// </summary>
        public IEnumerator TrashBinPrefabForTypeAsync(ProductType type, bool forBadgebook = false, System.Action<GameObject> completed = null)
        {
            foreach(var prefab in TrashBinConfig.Instance.Prefabs)
            {
                if (prefab.Type == type)
                {
                    var prefabName = prefab.PrefabName;
                    if (forBadgebook)
                    {
                        prefabName += BadgebookPrefabPostfix;
                    }

                    var resourceRequest = Resources.LoadAsync<GameObject>(prefabName);
                
                    yield return resourceRequest;

                    if (completed != null)
                    {
                        completed(resourceRequest.asset as GameObject);
                    }
                    
                    yield break;
                }
            }
        }
    }
}
