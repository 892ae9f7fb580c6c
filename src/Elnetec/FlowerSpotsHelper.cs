/*
 * Declares a MonoBehaviour with no fields or methods, so attaching it adds no behavior.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
	public class FlowerSpotsHelper : MonoBehaviour
	{
	}
}
