/*
 * Animates one machine character in two ways: a blink loop that shows and hides an eyelid sprite
 * at random intervals, and a dance that scales the transform toward a target once per music beat.
 * Init must run first, because it sets the beat length, the dance curve and the target scale
 * before it starts blinking. Flags record which loops are running so repeated start calls don't
 * stack coroutines. Stopping the dance only clears a flag, which the loop reads between moves.
 */
using Elnetec.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elnetec
{
  public class MachineCharacter : MonoBehaviour
  {
    [Header("Blinking")]
    public RandomFloat InitialWait = new RandomFloat(1f, 2f);
    public RandomFloat BlinkClosedDuration = new RandomFloat(0.2f, 0.25f);
    public RandomFloat BlinkOpenDuration = new RandomFloat(4f, 7f);
    public SpriteRenderer EyelidsRenderer = null;

    [Header("Dance")]
    public bool FlipDanceDirection = false;
    private Vector3 DanceTargetScale = Vector3.one;
    private float musicBPM = 115f;
    private float secondsPerBeat;
    private CurveAndDuration danceCurveDuration;

    private bool doDance = false;
    private bool isDancing = false;
    private bool isDoingSingleDanceMove = false;
    private bool doBlink = false;
    private bool isBlinking = false;

    private Coroutine danceRoutine = null;
    private Coroutine blinkingRoutine = null;

    public void Init(AnimationCurve setCurve, Vector3 setScaleTarget, float setBpm)
    {
      DanceTargetScale = setScaleTarget;
      musicBPM = setBpm;
      // At 115 BPM one beat is 60/115, about 0.52 seconds, and that is the length of each dance
      // move.
      secondsPerBeat = 60f / musicBPM;
      danceCurveDuration = new CurveAndDuration(setCurve, secondsPerBeat);

      if (FlipDanceDirection)
      {
        // Mirrors each axis around 1 so the character scales the other way; for example, a target
        // x of 1.1 becomes 0.9.
        DanceTargetScale = new Vector3(1f + (1f - DanceTargetScale.x), 1f + (1f - DanceTargetScale.y), 1f + (1f - DanceTargetScale.z));
      }

      BlinkingStart();
    }

    #region Blink

    public void BlinkingStart()
    {
      if (isBlinking)
      {
        return;
      }

      doBlink = true;

      if (blinkingRoutine != null)
      {
        StopCoroutine(blinkingRoutine);
      }

      blinkingRoutine = StartCoroutine(Blink());
    }

    private IEnumerator Blink()
    {
      isBlinking = true;
      // An enabled eyelid renderer means closed eyes. The eyes start open and stay open for the
      // random initial wait.
      EyelidsRenderer.enabled = false;
      yield return new WaitForSeconds(InitialWait.Random());
      while(doBlink)
      {
        EyelidsRenderer.enabled = true;
        yield return new WaitForSeconds(BlinkClosedDuration.Random());
        EyelidsRenderer.enabled = false;
        yield return new WaitForSeconds(BlinkOpenDuration.Random());
      }
      isBlinking = false;
    }

    #endregion Blink

    #region Dance

    public void DanceStart()
    {
      // Set first, so a dance loop that is still finishing its move after DanceStop goes on.
      doDance = true;

      if (isDancing)
      {
        return;
      }

      if (danceRoutine != null)
      {
        StopCoroutine(danceRoutine);
      }

      danceRoutine = StartCoroutine(Dance());
    }

    public void DoSingleDanceMove()
    {
      // A single move is ignored while the dance loop runs or while another single move is still
      // running.
      if (isDancing || isDoingSingleDanceMove)
      {
        return;
      }

      StartCoroutine(SingleDanceMove());
    }

    private IEnumerator SingleDanceMove()
    {
      this.isDoingSingleDanceMove = true;
      yield return transform.AnimateLocalScale(DanceTargetScale, danceCurveDuration);
      this.isDoingSingleDanceMove = false;
    }

    private IEnumerator Dance()
    {
      isDancing = true;
      // doDance is read only between moves, so after DanceStop the current beat finishes before
      // isDancing clears.
      while (doDance)
      {
        yield return transform.AnimateLocalScale(DanceTargetScale, danceCurveDuration);
      }
      isDancing = false;
    }

    public void DanceStop()
    {
      doDance = false;
    }

    #endregion Dance
  }
}
