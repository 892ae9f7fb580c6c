// Stand-in for Master Audio's PlaylistController (named playlists and the clip playing); not the real plug-in.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Holds its playlists and starts with startPlaylistName (no clip played). A clip is played by
    /// name from the current playlist: its name is kept in CurrentClipName and the controller's
    /// AudioSource, if any, is played. Fades are not modelled.
    /// </summary>
    public class PlaylistController : MonoBehaviour
    {
        public string startPlaylistName;
        public List<MasterAudio.Playlist> playlists = new List<MasterAudio.Playlist>();

        public MasterAudio.Playlist CurrentPlaylist { get; private set; }

        public bool HasPlaylist
        {
            get { return CurrentPlaylist != null; }
        }

        public string CurrentClipName { get; private set; }

        private void Awake()
        {
            if (CurrentPlaylist == null && !string.IsNullOrEmpty(startPlaylistName))
            {
                ChangePlaylist(startPlaylistName, false);
            }
        }

        public void ChangePlaylist(string playlistName, bool playFirstClip = true)
        {
            MasterAudio.Playlist playlist = playlists.Find(p => p != null && p.playlistName == playlistName);
            if (playlist == null)
            {
                Debug.LogWarning("Playlist controller '" + name + "' has no playlist '" + playlistName + "'.");
                return;
            }

            StopPlaylist();
            CurrentPlaylist = playlist;
            if (playFirstClip && playlist.clipNames.Count > 0)
            {
                TriggerPlaylistClip(playlist.clipNames[0]);
            }
        }

        public void StopPlaylist(bool onlyFadingClip = false)
        {
            CurrentClipName = null;
            AudioSource audio = GetComponent<AudioSource>();
            if (audio != null)
            {
                audio.Stop();
            }
        }

        public void TriggerPlaylistClip(string clipName)
        {
            if (CurrentPlaylist == null || !CurrentPlaylist.clipNames.Contains(clipName))
            {
                Debug.LogWarning("Playlist controller '" + name + "' has no clip '" + clipName + "' in its current playlist.");
                return;
            }

            CurrentClipName = clipName;
            AudioSource audio = GetComponent<AudioSource>();
            if (audio != null)
            {
                SpatializerHelper.TurnOnSpatializerIfEnabled(audio);
                audio.Play();
            }
        }
    }
}
