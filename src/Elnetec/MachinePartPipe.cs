/*
 * Ties a looping sound and a particle system to the active state: starting plays both, stopping
 * stops both, and the idle calls do nothing. Linked parts are started or stopped only when the
 * call did not itself come from another part.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
  [RequireComponent(typeof(AudioSource))]
  public class MachinePartPipe : MachinePart
  {
    public ParticleSystem Particles;
    public AudioClip SoundClip;

    private AudioSource audioSource;

    public override void StartActive(bool fromExternal = false)
    {
      if (!fromExternal)
      {
        TriggerExternals();
      }
      audioSource.Play();
      Particles.Play();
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
      audioSource.Stop();
      Particles.Stop();
    }

    public override void StopIdle(bool fromExternal = false)
    {
      
    }

    private void Awake()
    {
      audioSource = GetComponent<AudioSource>();
      audioSource.Stop();
      audioSource.clip = SoundClip;
      audioSource.loop = true;
    }
  }
}
