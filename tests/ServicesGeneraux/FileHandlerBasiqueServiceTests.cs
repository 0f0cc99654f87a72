/*
 * Tests FileHandlerBasiqueService on its own, without the program, in a new temporary folder for
 * each test. The folder path ends with a separator because file paths are built by plain
 * concatenation, as in dossier + "params.txt".
 */
using System;
using System.IO;
using System.Text;
using ServicesGeneraux.Model;
using Xunit;

namespace TallaVo.Tests.ServicesGeneraux
{
    public class FileHandlerBasiqueServiceTests : IDisposable
    {
        private readonly string dossier = Path.Combine(Path.GetTempPath(), "tallavo-sg-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly FileHandlerBasiqueService service = new FileHandlerBasiqueService();

        public FileHandlerBasiqueServiceTests()
        {
            Directory.CreateDirectory(this.dossier);
        }

        public void Dispose()
        {
            Directory.Delete(this.dossier, true);
        }

        [Fact]
        public void FichiersParametres_AllerRetourAvecEntete()
        {
            // Reading a file that does not exist returns null, not an empty list.
            Assert.Null(this.service.ReadParametresFile("absent", this.dossier));

            this.service.WriteInfosIntoFile("params", "ligne1", this.dossier);
            // WriteInfosIntoFileMaJ appends to an existing file. On a missing file (next line), it
            // creates the file holding just that line.
            this.service.WriteInfosIntoFileMaJ("params", "ligne2", this.dossier);
            this.service.WriteInfosIntoFileMaJ("nouveau", "seule", this.dossier);

            // ReadParametresFile returns only the written lines. On disk, the first raw line is a
            // header starting with "/!\".
            Assert.Equal(new[] { "ligne1", "ligne2" }, this.service.ReadParametresFile("params", this.dossier));
            Assert.Equal(new[] { "seule" }, this.service.ReadParametresFile("nouveau", this.dossier));
            Assert.StartsWith("/!\\", File.ReadAllLines(this.dossier + "params.txt")[0]);

            // Once the file is deleted, reading it returns null again.
            this.service.DeleteFile("params", this.dossier + "params.txt");
            Assert.Null(this.service.ReadParametresFile("params", this.dossier));
        }

        [Fact]
        public void CreationDossier_CreeParametresEtRefuseUnDossierExistant()
        {
            string nouveau = Path.Combine(this.dossier, "Jean");

            // A new user folder is created with a "Paramètres" subfolder. Assert.Throws requires
            // exactly System.Exception, so a derived exception type would fail the second call's
            // check.
            this.service.CreationDossier("Jean", nouveau);

            Assert.True(Directory.Exists(Path.Combine(nouveau, "Paramètres")));
            Assert.Throws<Exception>(() => this.service.CreationDossier("Jean", nouveau));
        }
    }
}
