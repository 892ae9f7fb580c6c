// Stand-in for Master Audio's PlaySoundResult (which variation a play used); not the real plug-in.
namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; internal set; }
    }
}
