// Stand-in for Master Audio's [SoundGroup] inspector attribute (marks a sound group name); not the real plug-in.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupAttribute : PropertyAttribute
    {
    }
}
