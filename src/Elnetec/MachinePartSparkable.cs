/*
 * While active, flashes a randomly chosen spark sprite on and off every SpriteBlinkDuration, with
 * a looping sound. StopActive only clears doActive. The running routine checks that flag at the
 * top of its loop, so the stop takes effect after the current on-off pair, up to 0.2 seconds with
 * the default, and then the sound stops.
 */
using System.Collections;
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
  [RequireComponent(typeof(AudioSource))]
  public class MachinePartSparkable : MachinePart
  {
    public SpriteRenderer SparkRenderer = null;
    public List<Sprite> SparkSprites = new List<Sprite>();
    public AudioClip SoundClip;
    public float SpriteBlinkDuration = .1f;

    private AudioSource audioSource;
    private bool doActive;
    private Coroutine activeRoutine;

    public override void StartActive(bool fromExternal = false)
    {
      if (!fromExternal)
      {
        TriggerExternals();
      }
      doActive = true;
      // A routine still running is replaced, so only one drives the sprite.
      if (activeRoutine != null)
      {
        StopCoroutine(activeRoutine);
      }
      // The new routine calls Play again, so the sound continues even though the replaced routine
      // never reached its Stop.
      activeRoutine = StartCoroutine(ActiveRoutine());
    }

    public override void StartIdle(bool fromExternal = false)
    {
      
    }

    public override void StopActive(bool fromExternal = false)
    {
      doActive = false;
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
      audioSource.clip = SoundClip;
      audioSource.loop = true;
      // The sprite is cleared so no spark shows before the first activation.
      SparkRenderer.sprite = null;
      doActive = false;
    }

    private IEnumerator ActiveRoutine()
    {
      audioSource.Play();
      while(doActive)
      {
        SparkRenderer.sprite = SparkSprites.RandomElement();
        yield return new WaitForSeconds(SpriteBlinkDuration);
        // Each cycle ends with no sprite, so a loop that ends leaves the spark hidden.
        SparkRenderer.sprite = null;
        yield return new WaitForSeconds(SpriteBlinkDuration);
      }
      audioSource.Stop();
    }
  }
}
