/*
 * Builds the per-user data folder path and saves XML documents into it, telling the user about
 * failures through message boxes. Every file path goes through DataFile, which builds on
 * DataDirectory. SaveXmlDocument calls EnsureDataDirectory first so the folder exists before
 * writing. Both methods return false instead of throwing when the folder or file cannot be
 * written.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace PelvaRix
{
    internal static class AppPaths
    {
        /// <summary>
        /// Recomputed on every read as the LocalApplicationData folder plus PelvaRix\data, so
        /// callers always get the same path for the current user.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(localAppData, "PelvaRix", "data");
            }
        }

        public static string DataFile(string fileName)
        {
            return Path.Combine(DataDirectory, fileName);
        }

        /// <summary>
        /// Returns true when the folder already exists or was just created; CreateDirectory also
        /// creates any missing parent folders. Passing false for showError makes failures return
        /// false with no dialog.
        /// </summary>
        public static bool EnsureDataDirectory(bool showError = true)
        {
            try
            {
                if (!Directory.Exists(DataDirectory))
                {
                    Directory.CreateDirectory(DataDirectory);
                }

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                if (showError)
                {
                    ShowAccessDenied(DataDirectory);
                }

                return false;
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    MessageBox.Show("Impossible de créer le dossier de données :\n" + DataDirectory + "\n\n" + ex.Message,
                        "Interface PelvaRix", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return false;
            }
        }

        /// <summary>
        /// Always reports failures with a dialog, because it calls EnsureDataDirectory(true) and
        /// its own catch blocks show messages unconditionally. XmlWriter.Create overwrites any
        /// existing file of the same name.
        /// </summary>
        public static bool SaveXmlDocument(XmlDocument document, string fileName)
        {
            if (!EnsureDataDirectory(true))
            {
                return false;
            }

            string filePath = DataFile(fileName);

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = false;

                // Disposing the writer flushes and closes the file before the File.Exists check
                // reports success.
                using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                {
                    document.Save(writer);
                }

                return File.Exists(filePath);
            }
            catch (UnauthorizedAccessException)
            {
                ShowAccessDenied(filePath);
                return false;
            }
            catch (IOException ioex)
            {
                MessageBox.Show("Impossible d'écrire le fichier de configuration :\n" + filePath + "\n\n" + ioex.Message +
                    "\n\nVérifiez les droits d'écriture, ou lancez l'application en tant qu'administrateur.",
                    "Interface PelvaRix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur lors de la sauvegarde XML :\n" + filePath + "\n\n" + ex.Message,
                    "Interface PelvaRix", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private static void ShowAccessDenied(string path)
        {
            MessageBox.Show("Accès refusé :\n" + path +
                "\n\nDonnez les droits d'écriture sur ce dossier, ou lancez l'application en tant qu'administrateur.",
                "Interface PelvaRix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
