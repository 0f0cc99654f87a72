/*
 * Declares folder creation and two user-file deletions, one of which also takes a year; both
 * deletions have the same signatures as on IFileXmlHandlerService.
 */
using System;
namespace ITallaVo.Services.Interfaces
{
    public interface IFileHandlerService
    {
        void CreationDossier(String nameFolder);
        void DeleteUserFileWithDate(String fileName, int year);
        void DeleteUserFile(String fileName);
    }
}
