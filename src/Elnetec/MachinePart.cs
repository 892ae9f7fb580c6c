/*
 * Abstract base for machine parts that have active and idle states, which subclasses implement;
 * Start enters idle when IdleOnStart is set. TriggerExternals and TriggerExternalsStop pass
 * fromExternal as true to each linked part. The subclasses shown pass a start on to their own
 * links only when that flag is false, so a start passed on this way goes no further.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
  public abstract class MachinePart : MonoBehaviour
	{
    public bool IdleOnStart = false;
    public string SoundName;
    public MachinePart[] ExternalTriggers;

    private void Start()
    {
      if ( IdleOnStart )
      {
        StartIdle();
      }
    }

    #region Active

    public abstract void StartActive(bool fromExternal = false);
    public abstract void StopActive(bool fromExternal = false);

    #endregion Active

    #region Idle

    public abstract void StartIdle(bool fromExternal = false);
    public abstract void StopIdle(bool fromExternal = false);

    #endregion Idle

    public void TriggerExternals()
    {
      foreach (var part in ExternalTriggers)
      {
        part.StartActive(true);
      }
    }

    public void TriggerExternalsStop()
    {
      foreach (var part in ExternalTriggers)
      {
        part.StopActive(true);
      }
    }

  }
}
