/*
 * Scans MonoBehaviours for members marked with TweakableAttribute and asks the UI implementation
 * to build a control for each one. A non-static member gets one control per object right away.
 * Static members are first collected by type and member name, and each collected set gets one
 * control that writes to every object in it. Setup runs in Awake and again on every
 * RefreshTweakableAttributes call, clearing the earlier controls first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Elnetec.Tweaks
{
    public class TweakableUIManager : MonoBehaviour
    {
        public bool OnlyFromList = false;
        [Tooltip("Set OnlyFromList true to limit checked attributes to the children MonoBehaviours of this Tweakables array")]
        public GameObject[] Tweakables;
        public TweakableUI UIImplementation;

        private void SetupAttributes()
        {
            UIImplementation.ClearTweakableUIs();

            Dictionary<string, List<MonoBehaviour>> staticDict = new Dictionary<string, List<MonoBehaviour>>();

            // This list is only iterated when OnlyFromList is true; otherwise every active
            // MonoBehaviour returned by FindObjectsOfType is scanned.
            var monos = (from x in Tweakables
                        from y in x.GetComponentsInChildren<MonoBehaviour>()
                        select y).ToArray();

            foreach (var mono in OnlyFromList? monos : FindObjectsOfType<MonoBehaviour>())
            {
                var type = mono.GetType();
                var members = type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
                for (int i = 0; i < members.Length; i++)
                {
                    var attr = Attribute.GetCustomAttribute(members[i], typeof(TweakableAttribute)) as TweakableAttribute;

                    if (attr != null)
                    {
                        if (attr.Static)
                        {
                            // Three objects carrying TweakableRigidbody2D all map to the key
                            // "TweakableRigidbody2DMass", so one list holds all three.
                            var name = type.Name + members[i].Name;
                            if (staticDict.ContainsKey(name))
                                staticDict[name].Add(mono);
                            else
                                staticDict[name] = new List<MonoBehaviour> { mono };
                        }
                        else
                        {
                            UIImplementation.InstantiateTweakableUI(mono, attr, members[i]);
                        }
                    }
                }
            }

            foreach (var pair in staticDict)
            {
                var mono = pair.Value[0];
                var type = mono.GetType();
                // Cuts the type name off the key to recover the member name, "Mass" in the example
                // above, and takes the first member with that name.
                var member = type.GetMember(pair.Key.Substring(type.Name.Length))[0];

                var attr = Attribute.GetCustomAttribute(member, typeof(TweakableAttribute)) as TweakableAttribute;

                UIImplementation.InstantiateTweakableUI(pair.Value, attr, member);
            }

            UIImplementation.FinishTweakableSetup();
        }

        private void Awake()
        {
            SetupAttributes();
        }

        public void RefreshTweakableAttributes()
        {
            SetupAttributes();
        }
    }
}
