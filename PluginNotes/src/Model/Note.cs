/*
 * Data holder for one note, a title and a content string, which FileHandler stores as the Titre
 * and Contenu elements.
 */
using System;

namespace PluginNotes.Model
{
    public class Note
    {
        private String titre;
        private String contenu;

        public Note(String title, String content)
        {
            this.Contenu = content;
            this.Titre = title;
        }
        public Note() { }
    
        public String Titre
        {
            get { return titre; }
            set { titre = value; }
        }

        public String Contenu
        {
            get { return contenu; }
            set { contenu = value; }
        }

    }
}
