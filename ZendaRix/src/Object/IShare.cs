using System.IO;

namespace ZendaRix.Object
{
    public interface IShare
    {
        /** Écrit le document dans un fichier et renvoie son chemin */
        string Share(Stream stream, string nameDocument);
    }
}
