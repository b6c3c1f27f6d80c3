/*
 * Wraps System.Media.SoundPlayer and keeps a copy of the last location it set.
 */
using System.Media;

namespace FXSoundPlayer
{
    public sealed class SoundPlayer
    {
        private System.Media.SoundPlayer sp = new System.Media.SoundPlayer();

        string _SoundLocation = "";
        public string SoundLocation
        {
            get { return _SoundLocation; }
            // Setting the location does not load the sound; Load does that.
            set { _SoundLocation = value; sp.SoundLocation = value; }
        }

        public SoundPlayer()
        {

        }


        static public bool TryDiagnosticSound()
        {
            return false;

        }//TryDiagnosticSound()


        public SoundPlayer(string s):this()
        {
            Load(s);
        }//SoundPlayer(string s)


        //Load file name...
        public bool Load(string s)
        {
            sp.SoundLocation = s;
            // Loads synchronously and throws if the file cannot be read, so this method returns
            // true or throws.
            sp.Load();
            _SoundLocation = s;
            return true;
        }//LoadFile

        public void Play()
        {
            sp.Play();
        }


        public void PlayLooping()
        {
            sp.PlayLooping();
        }//PlayLooping

        public void Stop()
        {
            sp.Stop();
        }
    }//class




}
