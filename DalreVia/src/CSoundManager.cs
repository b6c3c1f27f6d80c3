/*
 * Keeps named sound players in a Hashtable keyed by string. Add loads a file into a new
 * FXSoundPlayer.SoundPlayer and stores it, and the play and stop methods look a player up by key,
 * doing nothing for unknown keys. Subclasses can react to additions and removals by overriding
 * OnAddSound and OnRemoveSound.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace DalreVia
{
    public class CSoundManager
    {
        public Hashtable SoundPlayers
        {
            get { return _SoundPlayers; }
        }
        private Hashtable _SoundPlayers = new Hashtable();

        public CSoundManager()
        {

        }

        /// <summary>
        /// Returns false without loading anything when the file does not exist or the key is
        /// already taken; OnAddSound runs only after the player is stored.
        /// </summary>
        public bool Add(string Key, string FName)
        {
            if (!File.Exists(FName))
                return false;
            if (SoundPlayers.Contains(Key))
                return false;

            FXSoundPlayer.SoundPlayer sp = new FXSoundPlayer.SoundPlayer();
            sp.Load(FName);

            SoundPlayers.Add(Key, sp);

            OnAddSound(Key);
            return true;
        }

        public void Remove(string Key)
        {
            // Hashtable.Remove ignores a missing key, but OnRemoveSound is still called for it.
            SoundPlayers.Remove(Key);

            OnRemoveSound(Key);
        }

        public void RemoveAll()
        {
            // Clears every player at once without calling OnRemoveSound for any key.
            SoundPlayers.Clear();
        }

        public int Count
        {
            get
            {
                return SoundPlayers.Count;
            }
        }

        public void Play(string Key)
        {
            if (!SoundPlayers.Contains(Key))
                return;

            FXSoundPlayer.SoundPlayer sp = (FXSoundPlayer.SoundPlayer)SoundPlayers[Key];

            if (sp != null)

                sp.Play();
        }

        public void PlaySync(string Key)
        {
            if (!SoundPlayers.Contains(Key))
                return;

            FXSoundPlayer.SoundPlayer sp = (FXSoundPlayer.SoundPlayer)SoundPlayers[Key];

            if (sp != null)
                sp.Play();
        }


        public void PlayLooping(string Key)
        {
            if (!SoundPlayers.Contains(Key))
                return;

            FXSoundPlayer.SoundPlayer sp = (FXSoundPlayer.SoundPlayer)SoundPlayers[Key];

            if (sp != null)
                sp.PlayLooping();
        }

        public void Stop(string Key)
        {
            if (!SoundPlayers.Contains(Key))
                return;

            FXSoundPlayer.SoundPlayer sp = (FXSoundPlayer.SoundPlayer)SoundPlayers[Key];

            if (sp != null)
                sp.Stop();
        }

        public void Stop()
        {
            // Stops each stored player but removes none, so each can still be played again by its
            // key.
            foreach (DictionaryEntry de in SoundPlayers)
            {
                if (de.Value != null)
                    ((FXSoundPlayer.SoundPlayer)de.Value).Stop();
            }
        }


        protected virtual void OnAddSound(object key)
        {
            
        }

        protected virtual void OnRemoveSound(object key)
        {
        }
   }
}
