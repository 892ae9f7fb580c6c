/*
 * Runs a single music panel for the current machine. It slides the panel between two anchored
 * positions, switches the playlist to the machine's name, and starts or stops a character's dance
 * as buttons are toggled. Awake keeps one instance, and Start hides the panel without animation.
 * Show and Hide each stop the running slide before starting a new one, and they track isAnimating.
 * Update waits for that flag to clear, then snaps the panel into place after an orientation
 * change. The file also defines a serializable UnityEvent that carries a ProductType.
 */
using DarkTonic.MasterAudio;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class FactoryController : CustomComponent
    {
        public UnityEvent OnOpening;
        public UnityEvent OnClosing;

        public Vector2 OnScreenPosition;
        public CurveAndDuration ShowAnimationCurve;

        public Vector2 OffScreenPosition;
        public CurveAndDuration HideAnimationCurve;

        public PlaylistController Playlist;

        [HideInInspector] public bool IsVisible;

        private static FactoryController Instance;
        private RectTransform rt;
        private string machineName;
        /// <summary>
        /// Id of the last button that started a clip; empty means none is active.
        /// </summary>
        private string currentlyActiveButtonID = string.Empty;
        /// <summary>
        /// Found again on each Show and cleared on Hide; may be null when no such object exists.
        /// </summary>
        private MachineCharacterController machineCharacterController;
        /// <summary>
        /// True while a slide runs; Update holds back repositioning until it clears.
        /// </summary>
        private bool isAnimating;
        private Coroutine slide;
        /// <summary>
        /// Set by OnScreenOrientationChanged or by polling in Update, and cleared once the panel
        /// has been repositioned.
        /// </summary>
        private bool orientationHasChanged = false;
        private DeviceOrientation currentOrientation;

        private void Awake()
        {
            if (Instance == null || Instance == this)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // Recording the starting orientation keeps the first Update from treating it as a
            // change.
            currentOrientation = Input.deviceOrientation;

            rt = GetComponent<RectTransform>();

            if (Playlist)
            {
                // The playlist stays inactive until the first Show enables it.
                Playlist.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            // Skipping the animation means no OnClosing event fires at startup.
            Hide(true);
        }

        public void SetMachineName(string setName)
        {
            machineName = setName;
        }
        
        public void Hide(bool skipAnimation = false)
        {
            Vector2 targetPosition = GetDeviceSpecificOffScreenPosition();

            if (skipAnimation)
            {
                rt.anchoredPosition = targetPosition;
            }
            else
            {
                if (OnClosing != null)
                {
                    OnClosing.Invoke();
                }

                isAnimating = true;
                // A show slide still running is stopped, so only one slide moves the panel.
                StopCoroutine(slide);
                slide = StartCoroutine(rt.AnimateAnchoredPosition(targetPosition, HideAnimationCurve, () =>
                {
                    // If Show interrupts this slide, the callback never runs; Show's own slide
                    // then clears isAnimating.
                    isAnimating = false;

                    foreach (ButtonTrigger buttonTrigger in GetComponentsInChildren<ButtonTrigger>())
                    {
                        buttonTrigger.Reset();
                    }
                }));

            }

            IsVisible = false;
            // Hide clears the name, so the next Show needs one from SetMachineName or from its own
            // argument.
            machineName = string.Empty;

            if (machineCharacterController)
            {
                // The dance is stopped here because the reference is dropped on the next line.
                machineCharacterController.DanceStop();
            }

            machineCharacterController = null;
        }

        public void Show(bool skipAnimation = false, string newMachineName = "")
        {
            if (Playlist)
            {
                bool activatedPlaylist = false;

                if (!Playlist.gameObject.activeSelf)
                {                    
                    Playlist.gameObject.SetActive(true);
                    activatedPlaylist = true;
                }
                
                if (!string.IsNullOrEmpty(newMachineName))
                {
                    machineName = newMachineName;
                }

                var checkPlaylist = new System.Action(() =>
                {
                    // The playlist switches only when one is loaded and its name differs, so
                    // reopening the same machine keeps its music.
                    if (Playlist.HasPlaylist && Playlist.CurrentPlaylist.playlistName != machineName)
                    {
                        Playlist.ChangePlaylist(machineName, false);
                    }
                });

                if (activatedPlaylist)
                {
                    // Right after activation, the check waits one frame instead of running in the
                    // frame the playlist was enabled.
                    CallNextFrame(checkPlaylist);
                }
                else
                {
                    checkPlaylist();
                }
            }

            Vector2 targetPosition = GetDeviceSpecificOnScreenPosition();

            // Each ButtonTrigger child is reset before the panel appears.
            foreach (ButtonTrigger buttonTrigger in GetComponentsInChildren<ButtonTrigger>())
            {
                buttonTrigger.Reset();
            }

            if (skipAnimation)
            {
                rt.anchoredPosition = targetPosition;
            }
            else
            {
                if (OnOpening != null)
                {
                    OnOpening.Invoke();
                }

                // The slide always starts from off screen, even if a hide slide was partway
                // through.
                rt.anchoredPosition = GetDeviceSpecificOffScreenPosition();
                isAnimating = true;
                StopCoroutine(slide);
                slide = StartCoroutine(rt.AnimateAnchoredPosition(targetPosition, ShowAnimationCurve, () => isAnimating = false));

            }

            IsVisible = true;
            // FindObjectOfType returns one matching object or null; later calls check for null
            // before using it.
            machineCharacterController = FindObjectOfType<MachineCharacterController>();
        }
        /// <summary>
        /// Both position getters return the inspector values unchanged, whatever the device.
        /// </summary>
        private Vector2 GetDeviceSpecificOnScreenPosition()
        {
            return OnScreenPosition;
        }
        private Vector2 GetDeviceSpecificOffScreenPosition()
        {
            return OffScreenPosition;
        }

        public void OnScreenOrientationChanged()
        {
            orientationHasChanged = true;
        }

        /// <summary>
        /// Only the two landscape orientations can count, and only when Screen autorotation allows
        /// them. Portrait, face up or down, and unknown all return false.
        /// </summary>
        private bool IsAllowedRotation(DeviceOrientation orientation)
        {
            var returnValue = false;
            switch (orientation)
            {
                case DeviceOrientation.LandscapeLeft:
                    returnValue = Screen.autorotateToLandscapeLeft;
                    break;
                case DeviceOrientation.LandscapeRight:
                    returnValue = Screen.autorotateToLandscapeRight;
                    break;
            }
            return returnValue;
        }

        private void Update()
        {
            // Example: turning from LandscapeLeft to LandscapeRight with both allowed sets the
            // flag and records the new value. Turning to Portrait is ignored, and the landscape
            // value stays.
            if (!orientationHasChanged && currentOrientation != Input.deviceOrientation && IsAllowedRotation(Input.deviceOrientation))
            {
                orientationHasChanged = true;
                currentOrientation = Input.deviceOrientation;
            }

            // While a slide runs, the request waits; the slide's target already matches IsVisible.
            if (orientationHasChanged && !isAnimating)
            {
                // reposition ourselves.
                if (IsVisible)
                {
                    rt.anchoredPosition = GetDeviceSpecificOnScreenPosition();
                }
                else
                {
                    rt.anchoredPosition = GetDeviceSpecificOffScreenPosition();
                }

                orientationHasChanged = false;
            }
        }

        public void OnActiveButton(string id)
        {
            // These button callbacks use Playlist without a null check, so it must be assigned.
            Playlist.TriggerPlaylistClip(id);
            currentlyActiveButtonID = id;

            if (machineCharacterController)
            {
                machineCharacterController.DanceStart();
            }

            AnalyticsTracker.TrackSelection("machine_music_selector", id);
        }

        public void OnDeactivateButton(string id)
        {
            // Deactivating a different id leaves the music playing but still stops the dance.
            if (id == currentlyActiveButtonID)
            {
                Playlist.StopPlaylist(false);
                currentlyActiveButtonID = string.Empty;
            }

            if (machineCharacterController)
            {
                machineCharacterController.DanceStop();
            }
        }
        public void StopPlaylist()
        {
            Playlist.StopPlaylist(false);

            if (machineCharacterController)
            {
                machineCharacterController.DanceStop();
            }
        }
    }

    /// <summary>
    /// Serializable lets Unity show and save this event type in the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventProductType : UnityEvent<ProductType> { }
}
