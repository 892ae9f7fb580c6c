/*
 * Sets up every MachineCharacter under this object in Awake with one shared curve, target scale
 * and BPM, so all of them move on the same beat. It then forwards dance start and stop calls to
 * each character.
 */
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
	public class MachineCharacterController : MonoBehaviour
	{
    public AnimationCurve DanceScaleCurve;

    [Header("Dance")]
    public float MusicBPM = 115f;
    public Vector3 DanceTargetScale = Vector3.one;

    private List<MachineCharacter> machineCharacters = new List<MachineCharacter>();

    private void Awake()
    {
      // GetComponentsInChildren is called with its default, so only characters active at Awake are
      // listed and initialised.
      foreach (var character in GetComponentsInChildren<MachineCharacter>())
      {
        machineCharacters.Add(character);
        character.Init(DanceScaleCurve, DanceTargetScale, MusicBPM);
      }
    }

    #region Dance

    public void DanceStart()
    {
      foreach (var character in machineCharacters)
      {
        character.DanceStart();
      }
    }

    public void DanceStop()
    {
      foreach (var character in machineCharacters)
      {
        character.DanceStop();
      }
    }

    #endregion Dance

  }
}
