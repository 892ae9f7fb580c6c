/*
 * Builds one labelled row per tweakable member: a toggle for bool, a slider with editable range
 * fields for int or float, or a text field for string. Each control writes its value back to every
 * object in the list it was given. Controls start from the value read on the first object in that
 * list. Each row is named "group_member" and tracked in gos. ClearTweakableUIs destroys everything
 * in gos, and FinishTweakableSetup adds one header per group and reorders all rows under Parent by
 * name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Elnetec.Tweaks
{
    public class SettingsPanel : TweakableUI
    {
        public Transform Parent;

        [Header("Attribute prefabs")]
        public GameObject UIPrefabString;
        public GameObject UIPrefabFloat;
        public GameObject UIPrefabBool;
        public GameObject UIPrefabHeader;
        /// <summary>
        /// Holds every row and header created since the last ClearTweakableUIs;
        /// FinishTweakableSetup reads group names from these objects' names.
        /// </summary>
        private List<GameObject> gos = new List<GameObject>();

        /// <summary>
        /// Wraps the single object in a one-element list so both overloads share the same setup.
        /// </summary>
        public override void InstantiateTweakableUI(MonoBehaviour mono, TweakableAttribute attribute, System.Reflection.MemberInfo memberInfo)
        {
            InstantiateTweakableUI(new List<MonoBehaviour> { mono }, attribute, memberInfo);
        }

        /// <summary>
        /// An unsupported member type logs an error and returns before anything is added to gos, so
        /// it gets no row and no header.
        /// </summary>
        public override void InstantiateTweakableUI(List<MonoBehaviour> mono, TweakableAttribute attribute, System.Reflection.MemberInfo memberInfo)
        {
            GameObject instance = null;
            if (memberInfo.GetUnderlyingType() == typeof(bool))
            {
                instance = Instantiate(UIPrefabBool);
                var toggle = instance.GetComponentInChildren<Toggle>();
                toggle.isOn = (bool)memberInfo.GetValue(mono[0]);

                toggle.onValueChanged.AddListener((value) =>
                {
                    foreach (var m in mono)
                        memberInfo.SetValue(m, value);
                });
            }
            else if (memberInfo.GetUnderlyingType() == typeof(int) || memberInfo.GetUnderlyingType() == typeof(float))
            {
                instance = Instantiate(UIPrefabFloat);
                var slider = instance.GetComponentInChildren<Slider>();
                // Int members snap the slider to whole numbers, and the slider listener below
                // still rounds before writing.
                slider.wholeNumbers = memberInfo.GetUnderlyingType() == typeof(int);
                var inputMin = instance.transform.Find("InputField Min").GetComponent<InputField>();
                var inputMax = instance.transform.Find("InputField Max").GetComponent<InputField>();

                // The range listeners are attached before the text is set below, so setting that
                // text also pushes the initial range into the slider.
                inputMin.onValueChanged.AddListener((value) =>
                {
                    UpdateSliderRange(value, memberInfo.GetUnderlyingType(), slider, false);
                });

                inputMax.onValueChanged.AddListener((value) =>
                {
                    UpdateSliderRange(value, memberInfo.GetUnderlyingType(), slider, true);
                });
                
                // Min and Max default to 0, so an attribute that sets neither gets a range derived
                // from the current value. A float of 2 gives a minimum of 0.5 and a maximum of 7.0
                // (2*3+1). An int of 10 gives a minimum text of "2.5", which int parsing rejects,
                // so the slider minimum stays unchanged while the maximum becomes 31.
                if (attribute.Min == attribute.Max)
                {
                    inputMin.text = (Convert.ToSingle(memberInfo.GetValue(mono[0])) * .25f).ToString("F1");
                    inputMax.text = (Convert.ToSingle(memberInfo.GetValue(mono[0])) * 3 + 1).ToString("F1");
                }
                else
                {
                    inputMin.text = attribute.Min.ToString("F1");
                    inputMax.text = attribute.Max.ToString("F1");
                }

                var valueText = slider.GetComponentInChildren<Text>();
                // Float values are written as they are and shown with one decimal. Int values are
                // rounded with Mathf.RoundToInt, then written to every object and shown as whole
                // numbers.
                slider.onValueChanged.AddListener((value) =>
                {
                    if (memberInfo.GetUnderlyingType() == typeof(float))
                    {
                        foreach (var m in mono)
                            memberInfo.SetValue(m, value);
                        
                        valueText.text = value.ToString("F1");
                    }
                    else if (memberInfo.GetUnderlyingType() == typeof(int))
                    {
                        int i = Mathf.RoundToInt(value);
                        foreach (var m in mono)
                            memberInfo.SetValue(m, i);
                        
                        valueText.text = i.ToString();
                    }
                });

                // This is set after the listener is attached, so if it differs from the slider's
                // current value, the first object's value is clamped to the range, written back to
                // every object and shown in the value text.
                slider.value = Convert.ToSingle(memberInfo.GetValue(mono[0]));

                if(attribute.Color != null)
                    slider.fillRect.GetComponent<Image>().color = attribute.Color.ToColor();
            }
            else if (memberInfo.GetUnderlyingType() == typeof(string))
            {
                instance = Instantiate(UIPrefabString);
                var input = instance.GetComponentInChildren<InputField>();
                input.text = memberInfo.GetValue(mono[0]).ToString();

                input.onValueChanged.AddListener((value) =>
                {
                    foreach (var m in mono)
                        memberInfo.SetValue(m, value);
                });
            }
            else
            {
                Debug.LogError("Unsupported type for TweakableAttribute: " + memberInfo.GetUnderlyingType(), mono[0]);
                return;
            }

            instance.transform.SetParent(Parent, false);

            // An empty prefix stays empty and any other prefix gets a trailing space, so "Car"
            // gives "Car TweakableRigidbody2D_Mass".
            string prefix = attribute.Prefix == string.Empty? attribute.Prefix : attribute.Prefix + " ";

            var label = instance.transform.Find("Label").GetComponent<Text>();
            // A static row stands for every instance, so it is named and grouped by its declaring
            // type rather than by one object, and its label is italic.
            if (attribute.Static)
            {
                label.fontStyle  = FontStyle.Italic;
                label.text = memberInfo.Name;
                string declaringTypeName = memberInfo.DeclaringType.ToString();

                // DeclaringType includes the namespace. For example,
                // "Elnetec.Tweaks.TweakableRigidbody2D" becomes "TweakableRigidbody2D".
                instance.name = prefix + declaringTypeName.Substring(declaringTypeName.LastIndexOf('.') + 1) + "_" + memberInfo.Name;
            }
            else
            {
                label.text = memberInfo.Name;
                // A non-static row is grouped by its object's name; an underscore in that name
                // ends the group name early in FinishTweakableSetup.
                instance.name = prefix + mono[0].name + "_" + memberInfo.Name;
            }
            gos.Add(instance);

            float width = (memberInfo.GetUnderlyingType() == typeof(int) || memberInfo.GetUnderlyingType() == typeof(float))
                ? 200 : 250;

            // The font is shrunk by at most two points before the label is truncated.
            if (label.preferredWidth > width)
                --label.fontSize;
            
            if (label.preferredWidth > width)
                --label.fontSize;

            // Cuts the name to at most 20 characters plus an ellipsis, one character shorter on
            // each pass, until the label fits or 3 characters are left. A 12-character name that
            // still overflows first becomes all 12 characters followed by the ellipsis.
            for(int i = Math.Min(20, memberInfo.Name.Length); label.preferredWidth > width && i >= 3; --i)
                label.text = memberInfo.Name.Substring(0, i) + "…";

            label.color = attribute.Color.ToColor();
        }

        /// <summary>
        /// Headers are also stored in gos, so they are destroyed here along with the rows.
        /// </summary>
        public override void ClearTweakableUIs()
        {
            foreach (var go in gos)
                Destroy(go);
            
            gos.Clear();
        }

        /// <summary>
        /// Each call adds another header per group, so this runs once after all rows exist.
        /// </summary>
        public override void FinishTweakableSetup()
        {
            //Headers
            HashSet<string> groupNames = new HashSet<string>();
            foreach(var go in gos)
            {
                // The group is the name up to its first underscore, for example "Player" from
                // "Player_Speed".
                groupNames.Add(go.name.Substring(0, go.name.IndexOf('_')));
            }

            foreach(var header in groupNames)
            {
                var headerObject = Instantiate(UIPrefabHeader);
                headerObject.transform.SetParent(Parent, false);
                headerObject.name = header + "_header";
                headerObject.GetComponentInChildren<Text>().text = header;
                gos.Add(headerObject);
            }
            
            //Sorting
            gos.Sort(delegate(GameObject a, GameObject b) { return string.CompareOrdinal(a.name.Replace("header", string.Empty), b.name.Replace("header", string.Empty)); });
            
            for(int i = 0; i < gos.Count; i++)
            {
                gos[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Text that does not parse leaves the current bound unchanged, so half-typed input such as
        /// "-" is ignored until it forms a number.
        /// </summary>
        private void UpdateSliderRange(string value, Type type, Slider slider, bool max)
        {
            if (type == typeof(float))
            {
                float result;
                if (float.TryParse(value, out result))
                {
                    if(max)
                        slider.maxValue = result;
                    else
                        slider.minValue = result;
                }
            }
            else
            {
                int result;
                // NumberStyles.Float accepts "7.0" as 7 but rejects "2.5", so an int bound is
                // applied only when its text is a whole number.
                if (type == typeof(int) && int.TryParse(value, System.Globalization.NumberStyles.Float, null, out result))
                {
                    if (max)
                        slider.maxValue = result;
                    else
                        slider.minValue = result;
                }
            }
        }
    }
}
