using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace ObneLin
{
    /// <summary>
    /// Static wrapper over one XACT engine, with one sound bank for effects and voice and a
    /// separate streamed bank for music.
    /// </summary>
    public class Audio
    {
        #region Engine, WaveBank, SoundBank
        /// <summary>
        /// Reference for the Audio Engine.  A XACT project file (.xgs) is passed to the 
        /// AudioEngine constructor to initialize all settings pertaining to the game's audio and audio behavior.
        /// </summary>
        protected static AudioEngine audioEngine;
        /// <summary>
        /// Reference for the WaveBank.  Once initialized by the AudioEngine object, a instance object references a 
        /// single wave bank (.xwb) contained within an XACT project.
        /// </summary>
        private static WaveBank waveBank;
        /// <summary>
        /// Reference for the SoundBank.  Once initialized by the AudioEngine object, a instance object references a 
        /// single sound bank (.xsb) contained within an XACT project.
        /// </summary>
        protected static SoundBank soundBank;
        #endregion

        #region Streaming

        // Xact doesn't seem to handle streaming music well.
        // Lots of clicks are present when resuming.

        private static WaveBank waveBankMusic;
        private static SoundBank soundBankMusic;

        #endregion // Streaming

        /// <summary>
        /// Initializes the AudioEngine object, the WaveBank object and the SoundBank object.
        /// You need to call this method before you call any other method in this class.
        /// </summary>
        public static void Initialize()
        {
            // The engine must exist before the banks, which are created against it.
            audioEngine = new AudioEngine(@"Content\Audio\Audio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank =
                    new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            // stream initialization
            InitializeMusic();
            // Getting this call out of the Update loop - there was a slowdown (tho it could also be the
            // xml serializing that was slowing it down)
            audioEngine.Update();
        }

        // Xact doesn't seem to handle streaming music well.
        // Lots of clicks are present when resuming.

        #region Streaming - 21-03-2013
        /// <summary>
        /// Initializes the WaveBank object to strem the music. Sound Bank is not affected.
        /// </summary>
        protected static void InitializeMusic()
        {
            // 4 streams are the minimum - more causes slower load time?
            waveBankMusic =
            new WaveBank(audioEngine, "Content/Audio/Wave Bank Music.xwb", 0, 4);

            soundBankMusic =
            new SoundBank(audioEngine, "Content/Audio/Sound Bank Music.xsb");
        }

        /// <summary>
        /// Only one voice cue is tracked at a time, so pause, resume and the paused query always
        /// act on the most recent one.
        /// </summary>
        static Cue voiceCue = null;

        /// <summary>
        /// Plays cue with desired voice, stops playing after it's finished playing
        /// Also sets it as a static variable so that the stop button can stop it
        /// </summary>
        /// <param name="cueName"></param>
        public static void PlayVoice(string cueName)
        {
            // A new voice starts only when none has played yet or the previous one has stopped. A
            // request made while a voice is playing or paused is ignored.
            if (voiceCue == null)
            {
                Cue cue = soundBank.GetCue(cueName);
                cue.Play();
                voiceCue = cue;
            }
            else if (voiceCue.IsStopped)
            {
                Cue cue = soundBank.GetCue(cueName);
                cue.Play();
                voiceCue = cue;
            }
        }

        public static void PauseVoice()
        {
            if (voiceCue != null && voiceCue.IsPlaying)
                voiceCue.Pause();
        }

        public static void ResumeVoice()
        {
            if (voiceCue != null && voiceCue.IsPaused)
                voiceCue.Resume();
        }

        /// <summary>
        /// Returns false when no voice has been played yet.
        /// </summary>
        public static bool IsVoicePaused
        {
            get
            {
                if (voiceCue == null)
                    return false;

                return voiceCue.IsPaused;
            }
        }

        /// <summary>
        /// Plays the requested cue from the sound bank.  Implementation will
        /// depend on the audio settings saved in the XACT wave and cue banks.
        /// </summary>
        /// <param name="cueName">The name of the desired cue to play, as
        /// named in XACT.</param>
        public static Cue PlayCue(string cueName, float panPosition)
        {
            try
            {
                Cue cue = soundBank.GetCue(cueName);

                // A pan of zero skips 3D positioning and plays the cue as authored.
                if (panPosition != 0)
                {
                    // The default listener sits at the origin, so the emitter's X offset alone
                    // sets the pan.
                    AudioListener listener = new AudioListener();
                    AudioEmitter emitter = new AudioEmitter();

                    // 1.0f assumes user is 1 Z-axis distance away
                    emitter.Position = new Vector3(panPosition, 0, 1.0f);

                    cue.Apply3D(listener, emitter);
                }

                cue.Play();
                return cue;
            }
            catch
            {
                // Any failure, such as an unknown cue name, yields null, so callers must check the
                // result.
                return null;
            }
        }

        public static Cue PlayCue(string cueName)
        {
            return PlayCue(cueName, 0);
        }

        /// <summary>
        /// Returns the cue without playing it, so the caller must start it. Returns null if the cue
        /// cannot be fetched.
        /// </summary>
        public static Cue GetMusicCue(string musicCueName)
        {
            try
            {
                Cue cue = soundBankMusic.GetCue(musicCueName);
                return cue;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Updates the audio engine.  This method must be called on a regular
        /// interval for all audio playback and related calculations.
        /// </summary>
        public static void Update()
        {
            if (audioEngine != null)
            {
                audioEngine.Update();
            }
        }

        /// <summary>
        /// Sets the master volume level for all audio playback.
        /// </summary>
        /// <param name="volume">Volume level, from 0.0f (silence) to 1.0f (max).</param>
        public static void SetVolume(float volume)
        {
            // The category name must exist in the XACT project. Unlike Update, this has no null
            // check, so Initialize must run first.
            audioEngine.GetCategory("Default").SetVolume(volume);
        }

        public static void SetMusicVolume(float volume)
        {
            // The same requirements apply here, for the "Music" category.
            audioEngine.GetCategory("Music").SetVolume(volume);
        }


        #endregion
    }
}
