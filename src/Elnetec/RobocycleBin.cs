/*
 * Declares enums for three game versions and ten product kinds, Battery through Coins.
 */
using UnityEngine;

namespace Elnetec {
    public enum GameVersion {
        Free,
        Full,
        Freemium
    }

    public enum ProductType {
        Battery,
        Cardboard,
        Combustible,
        Compost,
        Glass,
        GlassColored,
        Metal,
        Paper,
        Plastic,
        Coins
    }
}
