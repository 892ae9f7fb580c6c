/*
 * The manager drives this contract on each setup: ClearTweakableUIs first, then one
 * InstantiateTweakableUI per marked member or static group, then FinishTweakableSetup.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Elnetec.Tweaks
{
    public abstract class TweakableUI : MonoBehaviour
    {
        public abstract void InstantiateTweakableUI(MonoBehaviour mono, TweakableAttribute attribute, MemberInfo memberInfo);
        public abstract void InstantiateTweakableUI(List<MonoBehaviour> mono, TweakableAttribute attribute, MemberInfo memberInfo);
        public abstract void ClearTweakableUIs();
        public abstract void FinishTweakableSetup();
    }
}
