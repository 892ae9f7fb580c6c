using Elnetec.Tweaks;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// A tweaks panel as a scene holds it: a canvas with the settings panel, its row prefabs and the manager that fills
        /// it. The main scene holds none (none of its components has a tweakable member), so a host builds it in the scene
        /// builder of the scene it should list, which wakes the manager once the scene's objects are there.
        /// </summary>
        public static TweakableUIManager TweaksPanel(bool onlyFromList = false, params GameObject[] tweakables)
        {
            var canvas = new GameObject("TweaksCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var rows = new GameObject("Rows", typeof(RectTransform));
            rows.transform.SetParent(canvas.transform, false);

            var panel = canvas.AddComponent<SettingsPanel>();
            panel.Parent = rows.transform;
            panel.UIPrefabBool = EngineHost.CreatePrefab("TweakBool", root =>
            {
                root.AddComponent<Toggle>();
                UI<Text>("Label", root.transform);
            });
            panel.UIPrefabFloat = EngineHost.CreatePrefab("TweakFloat", root =>
            {
                UI<Text>("Label", root.transform);
                var slider = UI<Slider>("Slider", root.transform);
                slider.fillRect = (RectTransform)UI<Image>("Fill", slider.transform).transform;
                UI<Text>("Value", slider.transform);
                UI<InputField>("InputField Min", root.transform);
                UI<InputField>("InputField Max", root.transform);
            });
            panel.UIPrefabString = EngineHost.CreatePrefab("TweakString", root =>
            {
                UI<Text>("Label", root.transform);
                UI<InputField>("InputField", root.transform);
            });
            panel.UIPrefabHeader = EngineHost.CreatePrefab("TweakHeader", root => UI<Text>("Text", root.transform));

            var manager = Object<TweakableUIManager>("TweakableUIManager");
            manager.OnlyFromList = onlyFromList;
            manager.Tweakables = tweakables;
            manager.UIImplementation = panel;
            return manager;
        }
    }
}
