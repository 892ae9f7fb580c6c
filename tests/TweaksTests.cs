/*
 * Builds a Tweaks scene with two Knob objects, two TweakableRigidbody2D bodies and a settings
 * panel, then checks the rows the panel generates from [Tweakable] members. Each Knob object gets
 * its own header and rows named after the object. The rigidbodies share one group named after the
 * type. The tests then edit the sliders, toggles and input fields, and check that the values reach
 * the right components.
 */
using System.Linq;
using Elnetec.Example;
using Elnetec.Tweaks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Elnetec.Tests
{
    public class TweaksTests : Host
    {
        /// <summary>
        /// Covers float, bool, string and a ranged int that the panel supports, plus a Vector2,
        /// which the panel rejects with a logged error.
        /// </summary>
        public class Knob : MonoBehaviour
        {
            [Tweakable]
            public float Speed = 4f;
            [Tweakable]
            public float SmoothingOfTheDialWhenTurnedQuickly;
            [Tweakable]
            public bool On;
            [Tweakable]
            public string Title = "knob";
            [Tweakable(Min = 1, Max = 50)]
            public int Count = 7;
            [Tweakable]
            public Vector2 Direction;
        }

        /// <summary>
        /// Registers the scene builder, loads the scene and steps once so the panel creates its
        /// rows. It returns the parent that holds them. onlyFromList is passed to the panel along
        /// with the Knob object.
        /// </summary>
        private static Transform LoadPanelScene(bool onlyFromList = false)
        {
            EngineHost.RegisterScene("Tweaks", () =>
            {
                var knob = Scenes.Object<Knob>("Knob");
                Scenes.Object<Knob>("Other");
                Scenes.Object<TweakableRigidbody2D>("Body1");
                Scenes.Object<TweakableRigidbody2D>("Body2");
                Scenes.TweaksPanel(onlyFromList, knob.gameObject);
            });
            SceneManager.LoadScene("Tweaks");
            EngineHost.Step();
            return Object.FindObjectOfType<SettingsPanel>().Parent;
        }

        private static Knob Named(string name)
        {
            return Object.FindObjectsOfType<Knob>().First(k => k.name == name);
        }

        private static string[] RowNames(Transform rows)
        {
            // Where(t => t) uses Unity's implicit bool, which is false for destroyed objects, so
            // such children are skipped.
            return Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i)).Where(t => t).Select(t => t.name).ToArray();
        }

        [Fact]
        public void ThePanelListsTheTweakablesGroupedAndAnEditReachesEveryInstance()
        {
            var rows = LoadPanelScene();

            // Members are expected alphabetically, not in declaration order. Direction is absent
            // because Vector2 is unsupported.
            string[] members = { "Count", "On", "SmoothingOfTheDialWhenTurnedQuickly", "Speed", "Title" }, body = { "AngularDrag", "GravityScale", "LinearDrag", "Mass", "UseAutoMass" };
            var expected = new[] { "Knob_header" }.Concat(members.Select(m => "Knob_" + m))
                .Concat(new[] { "Other_header" }).Concat(members.Select(m => "Other_" + m))
                .Concat(new[] { "TweakableRigidbody2D_header" }).Concat(body.Select(m => "TweakableRigidbody2D_" + m));
            Assert.Equal(expected, RowNames(rows));
            Assert.True(Logged("Error", "Unsupported type for TweakableAttribute: UnityEngine.Vector2"));

            var knob = Named("Knob");
            var speed = rows.Find("Knob_Speed");
            Assert.Equal("Speed", speed.Find("Label").GetComponent<Text>().text);
            // Long labels are cut to their first 20 characters followed by an ellipsis.
            Assert.Equal("SmoothingOfTheDialWh…", rows.Find("Knob_SmoothingOfTheDialWhenTurnedQuickly/Label").GetComponent<Text>().text);
            Assert.Equal(4f, speed.GetComponentInChildren<Slider>().value);
            // Edits on Knob's rows change only the Knob object, so Other keeps its Speed of 4.
            speed.GetComponentInChildren<Slider>().value = 6.5f;
            rows.Find("Knob_On").GetComponent<Toggle>().isOn = true;
            rows.Find("Knob_Title").GetComponentInChildren<InputField>().text = "dial";
            Assert.Equal(6.5f, knob.Speed);
            Assert.Equal("6.5", speed.Find("Slider/Value").GetComponent<Text>().text);
            Assert.True(knob.On);
            Assert.Equal("dial", knob.Title);
            Assert.Equal(4f, Named("Other").Speed);

            var mass = rows.Find("TweakableRigidbody2D_Mass");
            // Rows for the rigidbody group are labelled in italic magenta.
            Assert.Equal(FontStyle.Italic, mass.Find("Label").GetComponent<Text>().fontStyle);
            Assert.Equal(Color.magenta, mass.Find("Label").GetComponent<Text>().color);
            mass.GetComponentInChildren<Slider>().value = 3f;
            rows.Find("TweakableRigidbody2D_UseAutoMass").GetComponent<Toggle>().isOn = true;
            // A single edit in the shared rigidbody group reaches every Rigidbody2D in the scene.
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                Assert.Equal(3f, rb.mass);
                Assert.True(rb.useAutoMass);
            }
        }

        [Fact]
        public void TheListLimitsTheRowsTheRangeFieldsSetTheSliderAndARefreshReplacesTheRows()
        {
            var rows = LoadPanelScene(onlyFromList: true);
            var knob = Named("Knob");
            // With onlyFromList, only the Knob object's rows appear.
            Assert.Equal(new[] { "Knob_header", "Knob_Count", "Knob_On", "Knob_SmoothingOfTheDialWhenTurnedQuickly", "Knob_Speed", "Knob_Title" }, RowNames(rows));

            var count = rows.Find("Knob_Count");
            var slider = count.GetComponentInChildren<Slider>();
            Assert.Equal(7, knob.Count);
            Assert.Equal(1f, slider.minValue);
            Assert.Equal(50f, slider.maxValue);
            // The slider takes the declared 1 to 50 range, and 12.4 is stored in the int as 12.
            slider.value = 12.4f;
            Assert.Equal(12, knob.Count);

            var speed = rows.Find("Knob_Speed");
            var min = speed.Find("InputField Min").GetComponent<InputField>();
            var max = speed.Find("InputField Max").GetComponent<InputField>();
            Assert.Equal("1.0", min.text);
            Assert.Equal("13.0", max.text);
            // "5." is accepted as 5, and "abc" leaves the max at 5. Speed 4 is still within range,
            // so it stays put, while raising min to 4.5 pushes Speed up to 4.5.
            max.text = "5.";
            max.text = "abc";
            Assert.Equal(5f, speed.GetComponentInChildren<Slider>().maxValue);
            Assert.Equal(4f, knob.Speed);
            min.text = "4.5";
            Assert.Equal(4.5f, knob.Speed);

            // After the refresh and a Step, there are still six rows, so the old rows were
            // replaced rather than added to.
            Object.FindObjectOfType<TweakableUIManager>().RefreshTweakableAttributes();
            EngineHost.Step();
            Assert.Equal(6, RowNames(rows).Length);
        }
    }
}
