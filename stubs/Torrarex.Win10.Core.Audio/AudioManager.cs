// Stand-in for the maker's Core audio manager: a device, not rebuilt here. It plays nothing and
// only traces the sound asked for.
using System.Diagnostics;

namespace Torrarex.Win10.Core.Audio
{
    public enum CommonSounds
    {
        ButtonClick
    }

    public class AudioManager
    {
        public virtual void PlaySound(CommonSounds sound)
        {
            Trace.WriteLine($"Sound: {sound}");
        }
    }
}
