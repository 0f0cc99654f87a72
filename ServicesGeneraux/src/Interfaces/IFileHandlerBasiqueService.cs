/*
 * Contract for file operations, mostly keyed by a file name and a folder path: getting a base
 * path, creating a folder, deleting, three variants of writing text, writing a PDF from HTML, and
 * reading a file back as lines.
 */
using System.Security.AccessControl;

namespace ServicesGeneraux.Interfaces
{
    public interface IFileHandlerBasiqueService
    {
        string GetPath();

        void CreationDossier(string nameFolder, string path);

        void DeleteFile(string fileName, string path);

        void WriteInfosIntoFileWithNoHeader(string fileName, string contentToWrite, string path);

        void WriteInfosIntoFileMaJ(string fileName, string contentToWrite, string path);

        void WriteInfosIntoFile(string fileName, string contentToWrite, string path);

        void WriteFilePDF(string fileName, string html, string path);

        string[] ReadParametresFile(string fileName, string path);

    }
}
