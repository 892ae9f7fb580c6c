/*
 * Controls when the picnic scene is visible and when its start event fires, and which radio parts
 * are shown for a product type. The container is hidden in Awake, shown by BeforeScreenAppears and
 * hidden again by AfterScreenDisappeared.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class PicnicManager : CustomComponent
    {
        public UnityEvent OnPicnicStarts;

        public GameObject PicnicContainer;

        [Header("Picnic Radio")]
        public Animator PicnicRadio;
        public GameObject PicnicRadioCord;

        public float WaitBeforePicnicStarts = 4f;

        public void SetupRadio(ProductType type)
        {
            // The radio is shown for Combustible and Battery, and its cord only for Combustible.
            // Every other type hides both.
            PicnicRadio.gameObject.SetActive(type == ProductType.Combustible || type == ProductType.Battery);
            PicnicRadioCord.SetActive(type == ProductType.Combustible);
        }

        public void BeforeScreenAppears()
        {
            PicnicContainer.SetActive(true);
            // OnPicnicStarts fires WaitBeforePicnicStarts seconds after the container is shown, 4
            // s by default.
            CallAfter(WaitBeforePicnicStarts, () =>
            {
                if (OnPicnicStarts != null)
                {
                    OnPicnicStarts.Invoke();
                }
            });
        }

        public void AfterScreenDisappeared()
        {
            PicnicContainer.SetActive(false);
        }

        private void Awake()
        {
            // Hidden from the start so the picnic appears only through BeforeScreenAppears.
            PicnicContainer.SetActive(false);
        }
    }
}
