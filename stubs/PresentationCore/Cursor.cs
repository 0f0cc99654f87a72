// Stand-in du curseur de WPF (PresentationCore) pour les tests sous Mono : MainViewModel garde un
// Cursor dans un champ, et sans ce type la classe ne se charge pas. Il ne montre rien.
using System.IO;

namespace System.Windows.Input
{
    public class Cursor
    {
        public Cursor(Stream cursorStream)
        {
        }
    }
}
