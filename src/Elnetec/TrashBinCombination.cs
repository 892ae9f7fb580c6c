/*
 * Describes a row of two or three bin types with containers for left, center and right, where
 * SkipCenter drops the middle type from GetTypes and from the name. SetName, which runs on every
 * inspector validation, builds a readable object name, for example "* TrashBinCombination - <Left>
 * - - - <Right> [FREE]" when active, with SkipCenter and FreeVersion set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elnetec
{
    public class TrashBinCombination : MonoBehaviour
    {
        public bool DebugForceThisCombination = false;
        
        public bool FreeVersion;
        public bool SkipCenter;

        [Header("TrashBin types")]
        public ProductType Left;
        public ProductType Center;
        public ProductType Right;

        [Header("Containers")] 
        public GameObject LeftContainer;
        public GameObject CenterContainer;
        public GameObject RightContainer;

        public void SetName(bool active = false)
        {
            name = (!active ? string.Empty : "* ")
                       + "TrashBinCombination - " 
                       + Left.ToString()
                       + " - "
                       + (SkipCenter ? "-" 
                       : Center.ToString()) 
                       + " - " 
                       + Right
                       + (FreeVersion ? " [FREE]" : string.Empty);
        }

        void OnValidate()
        {
            SetName();
        }

        public IEnumerable<ProductType> GetTypes()
        {
            yield return Left;

            if (!SkipCenter)
            {
                yield return Center;
            }
            
            yield return Right;
        }
    }
}
