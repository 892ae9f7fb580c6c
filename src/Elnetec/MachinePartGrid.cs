/*
 * Plays a short sequence when activated. Each step gives a looping clip a random pitch and lights
 * one grid object that has not been lit yet, until every object has been lit once. The steps
 * divide one bar of four beats at TargetBPM evenly across the grid objects. Further StartActive
 * calls are ignored while a sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
  [RequireComponent(typeof(AudioSource))]
  public class MachinePartGrid : MachinePart
  {
    public List<float> AvailablePitchValues = new List<float>();
    public List<GameObject> GridObjectsOn = new List<GameObject>();
    public AudioClip SoundClip;
    public float TargetBPM = 115f;
    [Range(0f, 1f)]
    public float SoundVolume = .5f;

    private AudioSource audioSource;
    private float activeSoundLength;
    private bool isDoingActive = false;

    public override void StartActive(bool fromExternal = false)
    {
      if (this.isDoingActive)
      {
        return;
      }

      if (!fromExternal)
      {
        TriggerExternals();
      }

      StartCoroutine(ActiveRoutine());
    }

    public override void StartIdle(bool fromExternal = false)
    {
     
    }

    public override void StopActive(bool fromExternal = false)
    {
      if (!fromExternal)
      {
        TriggerExternalsStop();
      }
    }

    public override void StopIdle(bool fromExternal = false)
    {
      
    }

    private void Awake()
    {
      audioSource = GetComponent<AudioSource>();
      audioSource.Stop();
      audioSource.volume = SoundVolume;
      audioSource.clip = SoundClip;
      audioSource.loop = true;
      float wholeNoteSeconds = 60f / TargetBPM * 4f;
      // At 115 BPM a bar lasts 60/115*4, about 2.09 seconds, so with four grid objects each step
      // lasts about 0.52 seconds.
      activeSoundLength = wholeNoteSeconds / GridObjectsOn.Count;
    }

    private IEnumerator ActiveRoutine()
    {
      this.isDoingActive = true;
      // Picked objects are removed from this copy, so no object lights twice in one run and the
      // inspector list stays intact.
      var currentObjects = new List<GameObject>(GridObjectsOn);
      for (int i = 0; i < GridObjectsOn.Count; i++)
      {
        var currentPitch = AvailablePitchValues.RandomElement();
        audioSource.pitch = currentPitch;
        audioSource.Play();
        var currentOnObject = currentObjects.RandomElement();
        currentOnObject.SetActive(true);
        yield return new WaitForSeconds(activeSoundLength);
        audioSource.Stop();
        currentOnObject.SetActive(false);
        currentObjects.Remove(currentOnObject);
      }
      // StopActive is called with the default false, so this part's linked parts get StopActive
      // even when another part started the run.
      StopActive();
      this.isDoingActive = false;
    }
  }
}
