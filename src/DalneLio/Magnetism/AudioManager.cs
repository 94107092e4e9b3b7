/*
 * Plays looping background music on one audio source and one-shot effects on another, through a
 * scene-wide Instance. InitAudioManager has to be run as a coroutine before the other calls: it
 * fills the clip fields, which stay null until then, and ends by starting the menu music.
 */
using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The game's music and sound effects.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the latest Awake and cleared only by the object that set it, so destroying an
        /// older manager does not blank a newer one.
        /// </summary>
        public static AudioManager Instance;

        public AudioSource MusicSource;
        public AudioSource EffectSource;

        private AudioClip menuMusic;
        private AudioClip shopMusic;
        private AudioClip buyEnergyOKSound;
        private AudioClip buyDiamondOKSound;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Loads the sounds, then starts the menu music.
        /// </summary>
        public IEnumerator InitAudioManager()
        {
            var request = Resources.LoadAsync<AudioClip>("Sounds/MenuMusic");
            // Only the menu music is loaded asynchronously and waited for; the other clips load
            // synchronously once it is in.
            yield return request;
            menuMusic = request.asset as AudioClip;
            shopMusic = Resources.Load<AudioClip>("Sounds/ShopMusic");
            buyEnergyOKSound = Resources.Load<AudioClip>("Sounds/BuyEnergyOK");
            buyDiamondOKSound = Resources.Load<AudioClip>("Sounds/BuyDiamondOK");
            PlayMusic(menuMusic);
        }

        /// <summary>
        /// Assigning the clip and calling Play starts it from the beginning, so switching tracks
        /// always restarts the new one.
        /// </summary>
        private void PlayMusic(AudioClip clip)
        {
            MusicSource.clip = clip;
            MusicSource.loop = true;
            MusicSource.Play();
        }

        public void PlayShopMusic()
        {
            PlayMusic(shopMusic);
        }

        public void StopShopMusic()
        {
            // Leaving the shop goes back to the menu music rather than silence.
            PlayMusic(menuMusic);
        }

        public void PlayBuyEnergyOKSound()
        {
            EffectSource.PlayOneShot(buyEnergyOKSound);
        }

        public void PlayBuyDiamondOKSound()
        {
            EffectSource.PlayOneShot(buyDiamondOKSound);
        }
    }
}
