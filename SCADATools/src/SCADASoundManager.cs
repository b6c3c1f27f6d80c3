using DalreVia;
using System.Windows.Forms;

namespace SCADATools
{
    /// <summary>
    /// Базовый класс для проигрывания структурированных мультимедийных файлов(в частности звуковых)
    /// </summary>
    /// <remarks>
    /// Схемы проигрывани звуковых файлов используются по необходимости в разных проектах и следовательно
    /// необходимо организовать единый класс.
    /// </remarks>
    public class ScadaSoundManager : CSoundManager
    {
        #region Components properties
        /// <summary>
        /// Ключ каталога со звуковыми файлами
        /// </summary>
        public  string          SoundsDirKey 
        {
            get {return this._SoundsDirKey;}
            set {this._SoundsDirKey = value;}
        }

        /// <summary>
        /// Ключ каталога со схемами звуковых файлов
        /// </summary>
        public  string          SoundsSchemasDirKey 
        {
            get {return this._SoundsSchemasDirKey;}
            set {this._SoundsSchemasDirKey = value;}
        }

        /// <summary>
        /// Текущая выбранная схема воспроизведения
        /// </summary>
        public  string          SoundSchema
        {
            // The current scheme lives on the settings form, so reading or setting it goes through
            // that form.
            get { return this.SoundForm.CurrentSoundSchemaName; }
            set { this.SoundForm.CurrentSoundSchemaName = value; }
        }
        #endregion

        #region class constructor and destructor
        /// <summary>
        /// Конструктор класса <see cref="ScadaSoundManager"/>.
        /// </summary>
        public ScadaSoundManager()
            : base()
        {
            // The settings form is created once per manager and reused for every dialog and sound
            // change.
            this.SoundForm = new SoundsAdjustmentsForm();
        }
        #endregion

        #region Properties
        private string          _SoundsDirKey       =   "";
        private string          _SoundsSchemasDirKey =  "";
        #endregion 

        #region Handler
        /// <summary>
        /// Показать форму воспроизведения звуковых фалов.
        /// </summary>
        public  void ShowForm()
        {
            // An empty key only produces a log warning; the dialog is still shown.
            if ((this.SoundsDirKey == "") || (this.SoundsSchemasDirKey == ""))
            {
                // Needs CSCADAApp.Log to be set up before the dialog is opened.
                CSCADAApp.Log.WriteLine("SoundManager: Sounds directory is not set!!!");
            }

            // Reloads the form from this manager before every display so it shows the current
            // sounds.
            this.SoundForm.Initialize(this);

            // The result is ignored because the form itself applies the chosen scheme when changes
            // are accepted.
            if (this.SoundForm.ShowDialog() == DialogResult.OK)
            {
                /// NOTE:
                /// CurrentSoundSchemaName обновляется в процессе приминения изменений в 
                /// SoundsAdjustmentsForm, так что данное исключение не несет смысловой нагрузки.
            }
        }
        #endregion

        #region Implementation

        private SoundsAdjustmentsForm SoundForm = null;

        /// <summary>
        /// Refreshes the form before the base class records the new sound.
        /// </summary>
        protected override void OnAddSound(object key)
        {
            this.SoundForm.Initialize(this);
            base.OnAddSound(key);
        }

        /// <summary>
        /// Refreshes the form before the base class removes the sound.
        /// </summary>
        protected override void OnRemoveSound(object key)
        {
            this.SoundForm.Initialize(this);
            base.OnRemoveSound(key);
        }
        #endregion
    }
}
