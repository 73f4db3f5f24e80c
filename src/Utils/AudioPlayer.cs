/*
 * Plays sound effects through a pool of AudioBinding copies, reached through static methods that
 * forward to one instance registered with init. Each copy made by the pool gets the pool's Release
 * as its release callback, so it can hand itself back, and reset is given to the pool to run on it
 * then.
 */
using Smooth.Pools;
using com.beltelor.TLPLib.Extensions;
using Object = UnityEngine.Object;

namespace Assets.Code.Utils
{
    // help to pool clips
    public class AudioPlayer
    {
        private static AudioPlayer instance;

        public static void init(AudioPlayer player)
        {
            instance = player;
        }
        
        Pool<AudioBinding> pool;

        /// <summary>
        /// Throws if init has not been called yet, since instance is still null.
        /// </summary>
        public static void play(Audio audio)
        {
            instance.playAudio(audio);
        }

        public static void play(AudioWithFade audio, float duration)
        {
            instance.playAudio(audio, duration);
        }

        public AudioPlayer(AudioBinding binding)
        {
            // The lambda reads the pool field only when a new copy is created, after the
            // constructor has assigned it.
            pool = new Pool<AudioBinding>(() => Object.Instantiate(binding).tap(a => a.release = pool.Release), a => a.reset());
        }       
        
        public void playAudio(Audio audio)
        {
            // Nothing is borrowed when sounds are off or the clip is missing, so the pool only
            // grows for sounds that play.
            if (!Settings.soundsEnabled.value) return;
            if(audio.clip != null)
                pool.Borrow().play(audio); 
        }

        public void playAudio(AudioWithFade audio, float duration)
        {
            if (!Settings.soundsEnabled.value) return;
            if(audio.clip != null)
                pool.Borrow().play(audio, duration);
        }
    }
}
