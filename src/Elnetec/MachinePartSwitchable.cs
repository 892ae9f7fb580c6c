/*
 * Toggles a SpriteRenderer between SpriteOn and the sprite it held at Awake, playing SoundName on
 * each change. TriggerSwitch chooses start or stop from isOn. Starting passes the call to linked
 * parts unless it came from one, while stopping never touches them.
 */
using UnityEngine;

namespace Elnetec
{
  public class MachinePartSwitchable : MachinePart
  {
    public Sprite SpriteOn;
    private Sprite spriteOff = null;
    private SpriteRenderer switchableRenderer = null;
    private bool isOn = false;

    public override void StartActive(bool fromExternal = false)
    {
      if (!fromExternal)
      {
        TriggerExternals();
      }
      DarkTonic.MasterAudio.MasterAudio.PlaySound(SoundName);
      switchableRenderer.sprite = SpriteOn;
      isOn = true;
    }

    public override void StartIdle(bool fromExternal = false)
    {
      
    }

    public override void StopActive(bool fromExternal = false)
    {
      DarkTonic.MasterAudio.MasterAudio.PlaySound(SoundName);
      switchableRenderer.sprite = spriteOff;
      isOn = false;
    }

    public override void StopIdle(bool fromExternal = false)
    {
      
    }

    private void Awake()
    {
      switchableRenderer = GetComponent<SpriteRenderer>();
      // The off sprite is taken from the renderer once, so the renderer must already show the off
      // look when Awake runs.
      if ( !spriteOff )
      {
        spriteOff = switchableRenderer.sprite;
      }
    }

    public void TriggerSwitch()
    {
      if ( !isOn )
      {
        StartActive();
      }
      else
      {
        StopActive();
      }
    }

  }
}
