/*
 * Plain settable data for one user; the two-argument constructor fills only the name and folder
 * name, leaving the other strings null and the flags false.
 */
namespace ITallaVo.Model
{
    /// <summary>
    /// Utilisateur de l'application (dossier de données, couleurs, image, envoi par mail).
    /// </summary>
    public class User
    {
        #region constructeurs

        public User()
        {
        }

        public User(string name, string nameFolder)
        {
            Name = name;
            NameFolder = nameFolder;
        }

        #endregion


        #region accesseurs

        public string Name { get; set; }
        /// <summary>
        /// FilesManager.GetPathUser appends this to the data root to build the user's folder path.
        /// </summary>
        public string NameFolder { get; set; }
        public string ImgUri { get; set; }
        public string CodeForeground { get; set; }
        public string CodeCouleur { get; set; }
        public bool IsBandeauUsed { get; set; }
        public string FolderOutput { get; set; }
        public bool IsRegisteredByMail { get; set; }
        public string AdrMail { get; set; }

        #endregion
    }
}
