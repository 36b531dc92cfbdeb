using System;
using System.Windows.Forms;
using IntelliWriter.Core;
using System.IO;

namespace IntelliWriter.Windows
{
#if WINDOWS || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        private class SaveOpenHandler : ISaveOpenHandler
        {
            string m_currentFilePath;

            public bool Save(string text)
            {
                SaveFileDialog fdlg = new SaveFileDialog();
                fdlg.AddExtension = true;
                fdlg.FileName = m_currentFilePath;
                fdlg.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                fdlg.InitialDirectory = m_currentFilePath == null ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Path.GetDirectoryName(m_currentFilePath);
                fdlg.OverwritePrompt = true;

                if (DialogResult.OK == fdlg.ShowDialog())
                {
                    m_currentFilePath = fdlg.FileName;

                    text = text.Replace("\n", Environment.NewLine);


                    using (StreamWriter sw = new StreamWriter(
                        new FileStream(m_currentFilePath, FileMode.Create, FileAccess.Write, FileShare.Read)))
                    {
                        sw.Write(text);
                    }

                    return true;
                }

                return false;
            }


            public bool Open(out string text)
            {
                OpenFileDialog fdlg = new OpenFileDialog();
                fdlg.AddExtension = true;
                fdlg.FileName = m_currentFilePath;
                fdlg.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                fdlg.InitialDirectory = m_currentFilePath == null ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Path.GetDirectoryName(m_currentFilePath);

                if (DialogResult.OK == fdlg.ShowDialog())
                {
                    m_currentFilePath = fdlg.FileName;

                    using (StreamReader sr = new StreamReader(
                        new FileStream(m_currentFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        text = sr.ReadToEnd();
                        text = text.Replace(Environment.NewLine, "\n");
                    }

                    return true;
                }

                text = string.Empty;
                return false;
            }

            
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (var game = new IntelliWriterGame(new SaveOpenHandler()))
                game.Run();
        }
    }
        
#endif
}
