/*
 * Contract for dialogs that pick an image, colour, PDF or folder, and for opening a PDF.
 */
namespace ServicesGeneraux.Interfaces
{
    public interface ILoadHandlerService
    {
        string ChargerImage();

        string ChoisirCouleur();

        string ChargerPDF();

        void OpenPDF(string path);

        string ChoisirFolder();
    }
}
