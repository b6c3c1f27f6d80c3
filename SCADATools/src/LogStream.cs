/*
 * Appends timestamped lines to a UTF-8 file and echoes each one to the console. The constructor
 * opens the file through Initialize and throws ApplicationException if that fails. Setting
 * FileName to a different path opens a new writer on it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace SCADATools
{
    /// <summary>
    /// Класс для логирования сообщений в лог-файл.
    /// </summary>
    public sealed class LogStream
    {
        #region Props
        protected  string FileName
        {
            get 
            { 
                return this._fname; 
            }
            set 
            {
                // Reopening happens only when the path actually changes.
                if (value != this._fname) Initialize(value);
                this._fname = value; 
            }
        }
        #endregion

        #region Properties
        private string _fname = null;
        #endregion

        #region Implementation
        protected StreamWriter _StreamWriter = null;
        #endregion

        /// <summary>
        /// Создает лог, пробрасываясь в файл с именем file_name.
        /// </summary>
        /// <exception cref="System.ApplicationException">
        /// Не получилось проинициализировать.
        /// </exception>
        /// <param name="file_name">
        /// Полный путь до лог-файла.
        /// </param>
        public LogStream(string file_name)
        {
            if(!Initialize(file_name)) throw new System.ApplicationException();

        }

        private bool Initialize(string file_name)
        {
            try
            {
                this._StreamWriter = new StreamWriter(file_name ,true, Encoding.UTF8);
                // Append mode already starts at the end; the seek makes that position explicit.
                this._StreamWriter.BaseStream.Seek(0, SeekOrigin.End);
                this._StreamWriter.AutoFlush = true;

                // Each time a file is opened, a start marker is written to it.
                this.WriteLine("Application has been running.....");
            }
            catch
            {
                // Any exception during opening is swallowed and reported only through the false
                // result.
                this._StreamWriter = null;
                return false;
            }

            return true;
        }
        #region WriteLine
        public void WriteLine(string LogString)
        {
            // Writes lines shaped like "#<time>=&{text};". The time text follows the current
            // culture and is computed separately for the file and for the console.
            this._StreamWriter.WriteLine("#" + DateTime.Now.ToLocalTime() + "=&{" + LogString + "};");
            Console.WriteLine("#" + DateTime.Now.ToLocalTime() + "=&{" + LogString + "};");
            this._StreamWriter.Flush();
        }
        #endregion
    }
}
