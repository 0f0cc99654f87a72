/*
 * Stores the application's data in small XML files and reads it back: accounts, cars, categories,
 * users, bank operations by year, templates, holiday operations, planned expenses, loans,
 * investments, waste collections and the app version. Each reader builds a path from a
 * FilesManager folder getter, a name constant and XML_CODE, checks it with ExistsFile, loads it
 * into an XmlDocument and maps each record's children by position onto a model object. It returns
 * an empty or default result when the file is absent or anything throws. Each writer first calls
 * CreateXmlFile so that a file with an empty root exists, then loads it, either clears the root
 * and rewrites a whole list or appends one record, and saves. Readers and writers share one child
 * order per record, and optional trailing fields are detected through ChildNodes.Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows;
using ITallaVo.Model.Errors;
using ITallaVo.Services.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ServicesGeneraux.Interfaces;

namespace ITallaVo.Services
{
    /// <summary>
    /// Every folder, file-name constant, XML_CODE and CreateNameFileWithDate used here comes from
    /// FilesManager, so they decide where each file lives. No state is kept between calls: each
    /// method reloads its file from disk, so two methods writing the same file see each other's
    /// saved changes. Reads and writes wrap their work in try/catch and build a TallaVoException
    /// with an ICG code instead of letting the error out. ExistsFile and CreateXmlFile have no
    /// catch of their own and rely on their callers' handlers.
    /// </summary>
    public class FileXmlHandlerService : FilesManager, IFileXmlHandlerService
    {
        #region Delete

        /// <summary>
        /// Deletes the per-year form of a user file, such as one year's waste-collection file. The
        /// file is removed through IFileHandlerBasiqueService only if ExistsFile finds it, so
        /// asking for a year that has no file does nothing.
        /// </summary>
        public void DeleteUserFileWithDate(string fileName, int year)
        {
            try
            {
                // fileName is overwritten with the dated name, so the deletion call and the
                // ICG-004 code below both carry the dated form rather than the base name.
                fileName = CreateNameFileWithDate(fileName, year);
                string fullPath = GetPathUserParametres() + fileName + XML_CODE;
                
                // ExistsFile compares whole path strings, so fullPath must start with exactly the
                // folder string passed as its first argument, which is why both come from
                // GetPathUserParametres.
                if (ExistsFile(GetPathUserParametres(), fullPath))
                {
                    // The deletion is delegated to the basic file service, resolved from
                    // ServiceProvider on each call. That service receives both the bare name and
                    // the full path.
                    IFileHandlerBasiqueService handlerService = ServiceProvider.GetService<IFileHandlerBasiqueService>();
                    handlerService.DeleteFile(fileName, fullPath);
                }
            }
            catch (Exception ex)
            {
                // A missing user folder makes Directory.GetFiles throw inside ExistsFile and lands
                // here, like a failed delete. The method returns normally either way, so the
                // caller gets no sign of whether the file was removed.
                TallaVoException exception = new TallaVoException("ICG-004 - " + fileName, ex.Message, "Une erreur est survenue lors de la suppression du fichier " + fileName + ".", FilesManager.GetPathUser());
            }
        }

        /// <summary>
        /// Same steps as DeleteUserFileWithDate for a file whose name has no year. The name is used
        /// as given, and failures are tagged ICG-005.
        /// </summary>
        public void DeleteUserFile(string fileName)
        {
            try
            {
                string fullPath = GetPathUserParametres() + fileName + XML_CODE;

                if (ExistsFile(GetPathUserParametres(), fullPath))
                {
                    IFileHandlerBasiqueService handlerService = ServiceProvider.GetService<IFileHandlerBasiqueService>();
                    handlerService.DeleteFile(fileName, fullPath);
                }
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-005 - " + fileName, ex.Message, "Une erreur est survenue lors de la suppression du fichier " + fileName + ".", FilesManager.GetPathUser());
            }
        }
        #endregion

        #region Read data from Xml file

        /// <summary>
        /// Obtient la Version de l'application.
        /// </summary>
        /// <returns></returns>
        public Version ReadVersionAppComtaGen()
        {
            // The 0.0.0 default is what callers get when the file is missing, has no Version root,
            // or fails to parse. appVersion is replaced only after all three numbers have parsed.
            Version appVersion = new Version(0, 0, 0);
            try
            {
                // The version file sits in the shared folder from GetPathFichiers, not in a user
                // folder, so every user reads the same value.
                string path = GetPathFichiers() + FILEPARAMAPP + XML_CODE;

                if (ExistsFile(GetPathFichiers(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    // Setting XmlResolver to null stops XmlDocument from fetching external
                    // resources, such as a DTD, that the file refers to while it loads. Every
                    // loader and writer in this class sets it the same way before calling Load.
                    doc.XmlResolver = null;
                    doc.Load(path);

                    // The XPath /Version matches the document element only when it is named
                    // Version, and a document has a single root, so this loop runs zero or one
                    // time.
                    foreach (XmlNode node in doc.SelectNodes("/Version"))
                    {
                        // Children are read by position: Design, Functionality, Debug, the order
                        // WriteFileVersionAppTallaVo writes them in.
                        int majVersion = int.Parse(node.ChildNodes.Item(0).InnerText);
                        int minVersion = int.Parse(node.ChildNodes.Item(1).InnerText);
                        int debugVersion = int.Parse(node.ChildNodes.Item(2).InnerText);

                        appVersion = new Version(majVersion, minVersion, debugVersion);
                    }
                }
                return appVersion;
            }
            catch (Exception ex)
            {
                // A missing child or a non-numeric value ends here. The method still returns
                // appVersion, which at this point is the 0.0.0 default, because the assignment
                // above had not yet run.
                TallaVoException exception = new TallaVoException("ICG-006", ex.Message, "Une erreur est survenue lors de la récupération de la configuration de l'application.", FilesManager.GetPathFichiers());
                return appVersion;
            }
        }

        /// <summary>
        /// Reads the deleted-car history kept by WriteInFileVoituresDeleted, returned as a
        /// dictionary keyed by model name. Children are taken by position: model, plate,
        /// kilometres, deletion date, the order in which the writer appends them.
        /// </summary>
        public Dictionary<string, VoitureSupprimee> ReadVoituresSupprimes()
        {
            try
            {
                // Like most files here, this one lives in the current user's parameter folder
                // returned by GetPathUserParametres, so each user has an independent history.
                string path = GetPathUserParametres() + FILEVOITURESDELETED + XML_CODE;
                Dictionary<string, VoitureSupprimee> listeVoiture = new Dictionary<string, VoitureSupprimee>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/VoituresSupprimees/VoitureSupprimee"))
                    {
                        VoitureSupprimee voiture = new VoitureSupprimee();
                        voiture.Modele = node.ChildNodes.Item(0).InnerText;
                        voiture.PlaqueImmatriculation = node.ChildNodes.Item(1).InnerText;
                        // The writer stores kilometres with double's culture-dependent ToString,
                        // and double.Parse reads them with the current culture. The value
                        // therefore round-trips as long as the number format settings have not
                        // changed between write and read.
                        voiture.KmParcourus = double.Parse(node.ChildNodes.Item(2).InnerText);
                        // The date was written as DateTime + "", which uses the current culture's
                        // general date and time format. DateTime.Parse reverses that under the
                        // same culture.
                        voiture.DateSuppression = DateTime.Parse(node.ChildNodes.Item(3).InnerText);
                        // The model name is the dictionary key. The file is append-only, so a
                        // model deleted twice keeps its latest entry.
                        listeVoiture[voiture.Modele] = voiture;
                    }
                }
                return listeVoiture;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-007", ex.Message, "Une erreur est survenue lors de la récupération des voitures supprimées.", FilesManager.GetPathUser());
                // A single bad record discards the whole file's content: an empty dictionary is
                // returned, not the entries already read before the failure.
                return new Dictionary<string, VoitureSupprimee>();
            }
        }

        /// <summary>
        /// Reads deleted accounts in the order WriteInFileCompteBancairesDeleted appends them:
        /// name, balance, number, credit flag, investment flag, deletion date.
        /// </summary>
        public Dictionary<string, CompteBancaireSupprime> ReadComptesBancairesSupprimes()
        {
            try
            {
                string path = GetPathUserParametres() + FILECPTESBANCAIRESDELETED + XML_CODE;
                Dictionary<string, CompteBancaireSupprime> listeCompte = new Dictionary<string, CompteBancaireSupprime>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/ComptesSupprimes/Compte"))
                    {
                        CompteBancaireSupprime compte = new CompteBancaireSupprime();
                        compte.Name = node.ChildNodes.Item(0).InnerText;
                        compte.SoldeActu = double.Parse(node.ChildNodes.Item(1).InnerText);
                        compte.NumeroCompte = node.ChildNodes.Item(2).InnerText;
                        // bool.Parse accepts the True or False text that bool.ToString writes.
                        // Index 3 is CompteCredit and index 4 is ComptePlacement because the
                        // writer appends credit before placement, even though it creates the
                        // placement node first.
                        compte.IsCredit = bool.Parse(node.ChildNodes.Item(3).InnerText);
                        compte.IsPlacement = bool.Parse(node.ChildNodes.Item(4).InnerText);
                        compte.DateSuppression = DateTime.Parse(node.ChildNodes.Item(5).InnerText);
                        // The account name is the key. The file is append-only, so a name
                        // deleted twice keeps its latest entry.
                        listeCompte[compte.Name] = compte;
                    }
                }

                return listeCompte;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-008", ex.Message, "Une erreur est survenue lors de la récupération des comptes bancaires supprimés.", FilesManager.GetPathUser());
                return new Dictionary<string, CompteBancaireSupprime>();
            }
        }

        /// <summary>
        /// Returns every investment from the placements file in file order. The indices follow the
        /// order in which WriteInFilePlacements appends children: name, invested amount, current
        /// value, operation date, account name, maturity date, Pdf.
        /// </summary>
        public List<PlacementBancaire> ReadPlacementsBancaires()
        {
            try
            {
                string path = GetPathUserParametres() + FILEPLACEMENTS + XML_CODE;
                List<PlacementBancaire> listePlacements = new List<PlacementBancaire>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/PlacementsBancaires/PlacementBancaire"))
                    {
                        PlacementBancaire placement = new PlacementBancaire();
                        placement.NomPlacement = node.ChildNodes.Item(0).InnerText;
                        placement.Montant = double.Parse(node.ChildNodes.Item(1).InnerText);
                        placement.ValeurActu = double.Parse(node.ChildNodes.Item(2).InnerText);
                        placement.DateOperation = DateTime.Parse(node.ChildNodes.Item(3).InnerText);
                        placement.NomCompte = node.ChildNodes.Item(4).InnerText;
                        placement.DateEcheance = DateTime.Parse(node.ChildNodes.Item(5).InnerText);
                        // A maturity date earlier than the operation date is moved forward by
                        // exactly one century. For example, operation 10/05/2021 with maturity
                        // 10/05/1926 gives 10/05/2026. Only one shift is applied, so a maturity
                        // that is still earlier after adding 100 years stays earlier.
                        if (placement.DateOperation > placement.DateEcheance)
                        {
                            placement.DateEcheance = placement.DateEcheance.AddYears(100);
                        }
                        // The Pdf child is treated as optional here: a record with six children
                        // leaves PdfLinked unset. WriteInFilePlacements always appends Pdf, so the
                        // records it writes have seven children.
                        if (node.ChildNodes.Count > 6)
                        {
                            placement.PdfLinked = node.ChildNodes.Item(6).InnerText;
                        }
                        // A List rather than a dictionary is used, so two investments with the
                        // same name are both kept and no duplicate can make the read fail.
                        listePlacements.Add(placement);
                    }
                }

                return listePlacements;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-009", ex.Message, "Une erreur est survenue lors de la récupération des placements bancaires.", FilesManager.GetPathUser());
                return new List<PlacementBancaire>();
            }
        }

        /// <summary>
        /// Lists the years that have a waste-collection file by scanning file names, without
        /// opening any file. The result is sorted ascending. It is empty when the folder is
        /// missing, when no file matches, or when any matching name fails to parse.
        /// </summary>
        public List<int> ReadYearsOfLeveesPoubelles()
        {
            List<int> listeYears = new List<int>();
            try
            {
                string[] filesLevees = null;
                string pathParametres = GetPathUserParametres();
                // Checked first because Directory.GetFiles throws on a missing folder. With this
                // check, a user who has no parameter folder simply gets an empty list.
                if (Directory.Exists(pathParametres))
                {
                    // The search pattern is the collection-file prefix, then any text, then
                    // XML_CODE. It therefore matches the names that
                    // CreateNameFileWithDate(FILELEVEEPOUBELLE, year) produces for the other
                    // collection methods.
                    filesLevees = Directory.GetFiles(pathParametres, FILELEVEEPOUBELLE + "*" + XML_CODE);
                    if (filesLevees.Count() > 0)
                    {
                        for (int i = 0; i < filesLevees.Count(); i++)
                        {
                            // GetFiles returns full paths, so the folder string is cut off
                            // together with 16 more characters. What remains is expected to start
                            // with the four-digit year.
                            string year = filesLevees[i].Remove(0, pathParametres.Count() + 16);
                            // Remove(4, 4) deletes the four characters after the year. A remainder
                            // of exactly eight characters, such as 2023 followed by four more,
                            // leaves "2023". A remainder of any other length either makes Remove
                            // throw or leaves extra characters for int.Parse, and the catch then
                            // returns an empty list.
                            year = year.Remove(4, 4);
                            listeYears.Add(int.Parse(year));
                        }
                        // Sorted so that callers get years in ascending order regardless of the
                        // order in which the file system lists the files.
                        listeYears.Sort();
                    }
                }
                return listeYears;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-010", ex.Message, "Une erreur est survenue lors du chargement des années de collecte des poubelles.", FilesManager.GetPathUser());
                return new List<int>();
            }
        }

        /// <summary>
        /// Récupère le taux de la taxe communale.
        /// </summary>
        /// <returns></returns>
        public double ReadTaxeCommunaleLeveesPoubelles(int year)
        {
            try
            {
                // The year is built into the file name through CreateNameFileWithDate. This is the
                // same name that WriteTaxeCommunaleInFileLeveesPoubelles and
                // WriteInFileLeveesPoubelles build for that year.
                string nomFichier = CreateNameFileWithDate(FILELEVEEPOUBELLE, year);
                string path = GetPathUserParametres() + nomFichier + XML_CODE;

                // A year with no file yields 0, which callers cannot tell apart from a stored tax
                // of zero.
                double tax = 0;
                if (ExistsFile(GetPathUserParametres(), path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);
                    // When the year's file holds collections but no TaxeCommunale yet,
                    // SelectSingleNode returns null and reading InnerText throws. The catch then
                    // returns 0, the same as for a missing file.
                    tax = double.Parse(doc.SelectSingleNode("/Infos/TaxeCommunale").InnerText);
                }

                return tax;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-011", ex.Message, "Une erreur est survenue lors de la récupération de la taxe communale de " + year + ".", FilesManager.GetPathUser());
                return 0;
            }
        }

        /// <summary>
        /// Retourne la collection de levée poubelle par année
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public List<LeveePoubelle> ReadLeveesPoubelles(int year)
        {
            try
            {
                string nomFichier = CreateNameFileWithDate(FILELEVEEPOUBELLE, year);
                string path = GetPathUserParametres() + nomFichier + XML_CODE;

                List<LeveePoubelle> listePoubelles = new List<LeveePoubelle>();
                if (ExistsFile(GetPathUserParametres(), path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    // The XPath goes through the Levees container wherever it sits under Infos, so
                    // the TaxeCommunale sibling is skipped. A file that holds only the tax yields
                    // an empty list.
                    foreach (XmlNode node in doc.SelectNodes("/Infos/Levees/Levee"))
                    {
                        LeveePoubelle levee = new LeveePoubelle();
                        // The order is kilograms, cost, date, as WriteInFileLeveesPoubelles
                        // appends them under each Levee.
                        levee.NbKg = double.Parse(node.ChildNodes.Item(0).InnerText);
                        levee.CoutLevee = double.Parse(node.ChildNodes.Item(1).InnerText);
                        levee.DateLevee = DateTime.Parse(node.ChildNodes.Item(2).InnerText);
                        listePoubelles.Add(levee);
                    }
                }

                return listePoubelles;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-012", ex.Message, "Une erreur est survenue lors de la récupération des collectes de déchets de " + year + ".", FilesManager.GetPathUser());
                return new List<LeveePoubelle>();
            }
        }

        /// <summary>
        /// Récupère les paramètres d'une levée de déchets
        /// </summary>
        /// <returns></returns>
        public LeveePoubelle ReadParametresLeveePoubelle()
        {
            try
            {
                // A single settings file, not one per year. Without it, a default-constructed
                // LeveePoubelle is returned, the same value as on failure.
                string path = GetPathUserParametres() + FILEPARAMLEVEEPOUBELLE + XML_CODE;

                LeveePoubelle levee = new LeveePoubelle();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    // The root holds the five values directly, in the order
                    // WriteFileParametresLeveePoubelle appends them: passages, kilograms, price
                    // per extra kilogram, price per extra passage, municipal tax.
                    XmlNode node = doc.SelectSingleNode("/ParametreLevee");
                    levee.NbPassages = int.Parse(node.ChildNodes.Item(0).InnerText);
                    levee.NbKg = double.Parse(node.ChildNodes.Item(1).InnerText);
                    levee.PrixKgSuppl = double.Parse(node.ChildNodes.Item(2).InnerText);
                    levee.PrixPassageSuppl = double.Parse(node.ChildNodes.Item(3).InnerText);
                    levee.TaxeCommunale = double.Parse(node.ChildNodes.Item(4).InnerText);
                }
                return levee;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-013", ex.Message, "Une erreur est survenue lors de la récupération des paramètres de collecte de déchets.", FilesManager.GetPathUser());
                return new LeveePoubelle();
            }
        }

        /// <summary>
        /// Obtient la liste des comptes bancaires.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, CompteBancaire> ReadComptesBancaires()
        {
            try
            {
                string path = GetPathUserParametres() + FILECPTESBANCAIRES + XML_CODE;
                Dictionary<string, CompteBancaire> listeCompte = new Dictionary<string, CompteBancaire>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    // Indices follow WriteFileComptes: name, balance, number, then the credit flag
                    // before the investment flag.
                    foreach (XmlNode node in doc.SelectNodes("/Comptes/Compte"))
                    {
                        CompteBancaire compte = new CompteBancaire();
                        compte.Name = node.ChildNodes.Item(0).InnerText;
                        compte.SoldeActu = double.Parse(node.ChildNodes.Item(1).InnerText);
                        compte.NumeroCompte = node.ChildNodes.Item(2).InnerText;
                        compte.IsCredit = bool.Parse(node.ChildNodes.Item(3).InnerText);
                        compte.IsPlacement = bool.Parse(node.ChildNodes.Item(4).InnerText);
                        // Dictionary.Add throws on a repeated account name. That sends the whole
                        // read to the catch, which returns an empty dictionary, so a file with one
                        // duplicated name reads as having no accounts.
                        listeCompte.Add(compte.Name, compte);
                    }
                }
                return listeCompte;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-014", ex.Message, "Une erreur est survenue lors de la récupération des comptes bancaires.", FilesManager.GetPathUser());
                return new Dictionary<string, CompteBancaire>();
            }
        }

        /// <summary>
        /// Retourne la liste des voitures.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Voiture> ReadVoitures()
        {
            try
            {
                string path = GetPathUserParametres() + FILEVOITURES + XML_CODE;
                Dictionary<string, Voiture> listeVoiture = new Dictionary<string, Voiture>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/Voitures/Voiture"))
                    {
                        Voiture voiture = new Voiture();
                        voiture.Modele = node.ChildNodes.Item(0).InnerText;
                        voiture.PlaqueImmatriculation = node.ChildNodes.Item(1).InnerText;
                        voiture.KmParcourus = double.Parse(node.ChildNodes.Item(2).InnerText);
                        // Keyed by model through Add, so a model that appears twice in the file
                        // makes the read fail, and the catch returns an empty dictionary.
                        listeVoiture.Add(voiture.Modele, voiture);
                    }
                }
                return listeVoiture;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-015", ex.Message, "Une erreur est survenue lors de la récupération des véhicules.", FilesManager.GetPathUser());
                return new Dictionary<string, Voiture>();
            }
        }

        /// <summary>
        /// Retourne la liste des catégories.
        /// </summary>
        /// <returns></returns>
        public List<string> ReadCategories()
        {
            try
            {
                string path = GetPathUserParametres() + FILECATEGORIES + XML_CODE;
                List<string> listeCategories = new List<string>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/Categories/Categorie"))
                    {
                        // Each Categorie element holds only its name as text, so InnerText is the
                        // whole record. Order and any duplicates are kept exactly as written.
                        listeCategories.Add(node.InnerText);
                    }
                }
                return listeCategories;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-016", ex.Message, "Une erreur est survenue lors de la récupération des catégories.", FilesManager.GetPathUser());
                return new List<string>();
            }
        }

        /// <summary>
        /// Retourne la liste des utilisateurs
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, User> ReadUsers()
        {
            try
            {
                // Users are stored in the shared folder from GetPathFichiers, like the version
                // file, not inside a user's parameter folder.
                string path = GetPathFichiers() + FILEUSERS + XML_CODE;
                Dictionary<string, User> listeUsers = new Dictionary<string, User>();
                if (ExistsFile(GetPathFichiers(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/Users/User"))
                    {
                        User newUser = new User();
                        newUser.Name = node.ChildNodes.Item(0).InnerText;
                        newUser.NameFolder = node.ChildNodes.Item(1).InnerText;
                        newUser.ImgUri = node.ChildNodes.Item(2).InnerText;
                        // Index 3 is PoliceColor and index 4 is BackgroundColor. This follows the
                        // order in which the writers append the nodes, not the order in which they
                        // create them.
                        newUser.CodeForeground = node.ChildNodes.Item(3).InnerText;
                        newUser.CodeCouleur = node.ChildNodes.Item(4).InnerText;
                        newUser.IsBandeauUsed = bool.Parse(node.ChildNodes.Item(5).InnerText);
                        newUser.FolderOutput = node.ChildNodes.Item(6).InnerText;
                        // The mail fields are read only when at least nine children exist. A
                        // record with seven or eight children loads with IsRegisteredByMail and
                        // AdrMail left at their defaults.
                        if (node.ChildNodes.Count > 8)
                        {
                            newUser.IsRegisteredByMail = bool.Parse(node.ChildNodes.Item(7).InnerText);
                            newUser.AdrMail = node.ChildNodes.Item(8).InnerText;
                        }
                        // A repeated user name makes Add throw, and the catch then returns an
                        // empty dictionary, so one duplicate hides every user.
                        listeUsers.Add(newUser.Name, newUser);
                    }
                }
                return listeUsers;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-017", ex.Message, "Une erreur est survenue lors de la récupération des utilisateurs.", FilesManager.GetPathFichiers());
                return new Dictionary<string, User>();
            }
        }

        /// <summary>
        /// obtient la liste de toutes les opérations bancaires.
        /// </summary>
        /// <returns></returns>
        public List<OperationBancaire> ReadOperationsBancaires(DateTime dateDeb, DateTime dateFin)
        {
            try
            {
                List<OperationBancaire> listeOpeBancaires = new List<OperationBancaire>();
                // Operations are stored in one file per calendar year, and the loop visits every
                // year from dateDeb.Year to dateFin.Year inclusive. Days and months are not
                // compared: 01/11/2022 to 01/02/2024 returns every operation stored for 2022, 2023
                // and 2024. A start year after the end year returns an empty list.
                int year = dateDeb.Year;
                while (year <= dateFin.Year)
                {
                    string nomFichier = CreateNameFileWithDate(FILEOPESBANCAIRES, year);
                    string path = GetPathUserParametres() + nomFichier + XML_CODE;
                    // A year without a file is skipped and the loop goes on to the next year.
                    if (ExistsFile(GetPathUserParametres(), path))
                    {

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);

                        // Positions follow WriteInFileOpeBancaire's append order: amount, date,
                        // credit flag, category, place, comment, account name, balance, then an
                        // optional Pdf.
                        foreach (XmlNode node in doc.SelectNodes("/OperationsBancaires/OpeBancaire"))
                        {
                            OperationBancaire opeBanc = new OperationBancaire();
                            opeBanc.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                            opeBanc.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                            opeBanc.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                            opeBanc.Categorie = node.ChildNodes.Item(3).InnerText;
                            opeBanc.Lieu = node.ChildNodes.Item(4).InnerText;
                            opeBanc.Commentaire = node.ChildNodes.Item(5).InnerText;
                            opeBanc.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                            opeBanc.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                            // Pdf is read only when there are exactly nine children, which is the
                            // case when the writer had a non-null PdfLinked.
                            if (node.ChildNodes.Count == 9)
                            {
                                opeBanc.PdfLinked = node.ChildNodes.Item(8).InnerText;
                            }
                            listeOpeBancaires.Add(opeBanc);
                        }
                    }
                    year++;
                }
                // Operations come out grouped by year in ascending order, and within a year in the
                // order they were appended.
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-018", ex.Message, "Une erreur est survenue lors de la récupération des opérations bancaires.", FilesManager.GetPathUser());
                // One bad record in any year empties the whole result, not just that year's part.
                return new List<OperationBancaire>();
            }
        }

        /// <summary>
        /// Car-related operations, read year by year over the same range rules as
        /// ReadOperationsBancaires but from the files written by WriteInFileOpeBancaireAuto.
        /// </summary>
        public List<OperationBancaireAuto> ReadOperationsBancairesAuto(DateTime dateDeb, DateTime dateFin)
        {
            try
            {
                List<OperationBancaireAuto> listeOpeBancaires = new List<OperationBancaireAuto>();
                // As in ReadOperationsBancaires, only the years of the two dates matter, and each
                // year's file is read in full.
                int year = dateDeb.Year;
                while (year <= dateFin.Year)
                {
                    string nomFichier = CreateNameFileWithDate(FILEOPESAUTO, year);
                    string path = GetPathUserParametres() + nomFichier + XML_CODE;
                    if (ExistsFile(GetPathUserParametres(), path))
                    {

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);

                        foreach (XmlNode node in doc.SelectNodes("/OperationsBancairesAuto/OpeBancaireAuto"))
                        {
                            OperationBancaireAuto opeBanc = new OperationBancaireAuto();
                            opeBanc.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                            opeBanc.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                            opeBanc.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                            opeBanc.Categorie = node.ChildNodes.Item(3).InnerText;
                            opeBanc.Lieu = node.ChildNodes.Item(4).InnerText;
                            opeBanc.Commentaire = node.ChildNodes.Item(5).InnerText;
                            opeBanc.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                            opeBanc.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                            // Car model, litres bought and odometer reading sit at indices 8 to
                            // 10, after the balance, as WriteInFileOpeBancaireAuto appends them.
                            opeBanc.ModeleVoiture = node.ChildNodes.Item(8).InnerText;
                            opeBanc.LitresAchetes = double.Parse(node.ChildNodes.Item(9).InnerText);
                            opeBanc.KmCompteur = double.Parse(node.ChildNodes.Item(10).InnerText);
                            // Exactly twelve children means a Pdf was written after the odometer
                            // reading.
                            if (node.ChildNodes.Count == 12)
                            {
                                opeBanc.PdfLinked = node.ChildNodes.Item(11).InnerText;
                            }
                            listeOpeBancaires.Add(opeBanc);
                        }
                    }
                    year++;
                }
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-019", ex.Message, "Une erreur est survenue lors de la récupération des opérations bancaires liées à un véhicule.", FilesManager.GetPathUser());
                return new List<OperationBancaireAuto>();
            }
        }

        /// <summary>
        /// Loads the named operation templates keyed by NomTemplate. The writer always appends
        /// eleven children. Records with nine or ten children are still accepted, with the missing
        /// optional names left unset.
        /// </summary>
        public Dictionary<string, TemplateOperationBancaire> ReadTemplatesOperationsBancaires()
        {
            try
            {
                string path = GetPathUserParametres() + FILETEMPLATEOPESBANCAIRES + XML_CODE;
                Dictionary<string, TemplateOperationBancaire> listeTemplates = new Dictionary<string, TemplateOperationBancaire>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/Templates/DataTemplate"))
                    {
                        TemplateOperationBancaire template = new TemplateOperationBancaire();
                        template.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                        template.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                        template.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                        template.Categorie = node.ChildNodes.Item(3).InnerText;
                        template.Lieu = node.ChildNodes.Item(4).InnerText;
                        template.Commentaire = node.ChildNodes.Item(5).InnerText;
                        template.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                        template.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                        template.NomTemplate = node.ChildNodes.Item(8).InnerText;
                        // With ten children only the planned-expense name is present; with eleven,
                        // the loan name is present too.
                        if (node.ChildNodes.Count >= 10)
                        {
                            template.NomDepensePrevue = node.ChildNodes.Item(9).InnerText;
                        }
                        if (node.ChildNodes.Count >= 11)
                        {
                            template.NomPret = node.ChildNodes.Item(10).InnerText;
                        }
                        // Add fails on a repeated template name, and the catch then returns an
                        // empty dictionary. WriteInFileTemplateOpeBancaire appends without looking
                        // for an existing record of the same name.
                        listeTemplates.Add(template.NomTemplate, template);
                    }
                }
                return listeTemplates;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-020", ex.Message, "Une erreur est survenue lors de la récupération des templates pour les opérations bancaires.", FilesManager.GetPathUser());
                return new Dictionary<string, TemplateOperationBancaire>();
            }
        }

        /// <summary>
        /// Same scheme as the plain templates, with car model, litres and odometer reading at
        /// indices 8 to 10, which moves the template name to index 11.
        /// </summary>
        public Dictionary<string, TemplateOperationBancaireAuto> ReadTemplatesOperationsBancairesAuto()
        {
            try
            {
                string path = GetPathUserParametres() + FILETEMPLATEOPESAUTO + XML_CODE;
                Dictionary<string, TemplateOperationBancaireAuto> listeTemplates = new Dictionary<string, TemplateOperationBancaireAuto>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/Templates/DataTemplate"))
                    {
                        TemplateOperationBancaireAuto template = new TemplateOperationBancaireAuto();
                        template.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                        template.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                        template.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                        template.Categorie = node.ChildNodes.Item(3).InnerText;
                        template.Lieu = node.ChildNodes.Item(4).InnerText;
                        template.Commentaire = node.ChildNodes.Item(5).InnerText;
                        template.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                        template.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                        template.ModeleVoiture = node.ChildNodes.Item(8).InnerText;
                        template.LitresAchetes = double.Parse(node.ChildNodes.Item(9).InnerText);
                        template.KmCompteur = double.Parse(node.ChildNodes.Item(10).InnerText);
                        template.NomTemplate = node.ChildNodes.Item(11).InnerText;
                        // Thirteen children add the planned-expense name and fourteen add the loan
                        // name, as WriteInFileTemplateOpeBancaireAuto writes them.
                        if (node.ChildNodes.Count >= 13)
                        {
                            template.NomDepensePrevue = node.ChildNodes.Item(12).InnerText;
                        }
                        if (node.ChildNodes.Count >= 14)
                        {
                            template.NomPret = node.ChildNodes.Item(13).InnerText;
                        }
                        listeTemplates.Add(template.NomTemplate, template);
                    }
                }
                return listeTemplates;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-021", ex.Message, "Une erreur est survenue lors de la récupération des templates pour les opérations bancaires liées à un véhicule.", FilesManager.GetPathUser());
                return new Dictionary<string, TemplateOperationBancaireAuto>();
            }
        }

        /// <summary>
        /// Reads transfer templates between two accounts. Index 6 is the debited account and index
        /// 8 the credited one, matching the NomCompteBancaireDebit and NomCompteBancaireCredit
        /// elements that WriteInFileTemplateOpeInterne appends.
        /// </summary>
        public Dictionary<string, OperationBancaireInterne> ReadTemplatesOperationsBancairesInternes()
        {
            try
            {
                string path = GetPathUserParametres() + FILETEMPLATEOPESINTERNES + XML_CODE;
                Dictionary<string, OperationBancaireInterne> listeTemplates = new Dictionary<string, OperationBancaireInterne>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/Templates/DataTemplate"))
                    {
                        OperationBancaireInterne template = new OperationBancaireInterne();
                        template.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                        template.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                        template.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                        template.Categorie = node.ChildNodes.Item(3).InnerText;
                        template.Lieu = node.ChildNodes.Item(4).InnerText;
                        template.Commentaire = node.ChildNodes.Item(5).InnerText;
                        template.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                        template.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                        template.NomCompteCredite = node.ChildNodes.Item(8).InnerText;
                        template.NomTemplate = node.ChildNodes.Item(9).InnerText;
                        // Eleven children add the planned-expense name. This kind of template has
                        // no loan field.
                        if (node.ChildNodes.Count >= 11)
                        {
                            template.NomDepensePrevue = node.ChildNodes.Item(10).InnerText;
                        }
                        listeTemplates.Add(template.NomTemplate, template);
                    }
                }
                return listeTemplates;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-022", ex.Message, "Une erreur est survenue lors de la récupération des templates pour les opérations bancaires internes.", FilesManager.GetPathUser());
                return new Dictionary<string, OperationBancaireInterne>();
            }
        }

        /// <summary>
        /// obtient la liste de toutes les opérations bancaires faites pendant les vacances.
        /// </summary>
        /// <returns></returns>
        public List<OpeBancaireVacances> ReadOperationsBancairesVacances(DateTime dateDeb, DateTime dateFin, string user)
        {
            try
            {
                List<OpeBancaireVacances> listeOpeBancaires = new List<OpeBancaireVacances>();
                int year = dateDeb.Year;
                while (year <= dateFin.Year)
                {
                    string nomFichier = CreateNameFileWithDate(FILEOPESBANCAIRESVACANCES, year);
                    // Holiday operations live under GetPathHolidays, a folder separate from the
                    // user parameters. One file per year holds records of several users, told
                    // apart by NameUser.
                    string path = GetPathHolidays() + nomFichier + XML_CODE;
                    if (ExistsFile(GetPathHolidays(), path))
                    {

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);

                        foreach (XmlNode node in doc.SelectNodes("/OperationsBancairesVac/OpeBancaireVac"))
                        {
                            // Child 8 is NameUser. Records of other users are skipped before any
                            // parsing, so a badly formatted amount or date in another user's
                            // record does not stop this read.
                            if (node.ChildNodes.Item(8).InnerText == user)
                            {
                                OpeBancaireVacances opeBanc = new OpeBancaireVacances();
                                opeBanc.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                                opeBanc.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                                opeBanc.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                                opeBanc.Categorie = node.ChildNodes.Item(3).InnerText;
                                opeBanc.Lieu = node.ChildNodes.Item(4).InnerText;
                                opeBanc.Commentaire = node.ChildNodes.Item(5).InnerText;
                                opeBanc.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                                opeBanc.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                                opeBanc.NameUser = node.ChildNodes.Item(8).InnerText;
                                // Ten children means the writer appended a Pdf after NameUser.
                                if (node.ChildNodes.Count == 10)
                                {
                                    opeBanc.PdfLinked = node.ChildNodes.Item(9).InnerText;
                                }
                                listeOpeBancaires.Add(opeBanc);
                            }
                        }
                    }
                    year++;
                }
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-023", ex.Message, "Une erreur est survenue lors des opérations bancaires pendant les vacances.", FilesManager.GetPathUser());
                return new List<OpeBancaireVacances>();
            }
        }

        /// <summary>
        /// Car variant of ReadOperationsBancairesVacances over the holiday car files, with the same
        /// per-year walk and per-user filter.
        /// </summary>
        public List<OpeBancaireAutoVacances> ReadOperationsBancairesAutoVacances(DateTime dateDeb, DateTime dateFin, string user)
        {
            try
            {
                List<OpeBancaireAutoVacances> listeOpeBancaires = new List<OpeBancaireAutoVacances>();
                int year = dateDeb.Year;
                while (year <= dateFin.Year)
                {
                    string nomFichier = CreateNameFileWithDate(FILEOPESAUTOVACANCES, year);
                    string path = GetPathHolidays() + nomFichier + XML_CODE;
                    if (ExistsFile(GetPathHolidays(), path))
                    {

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);

                        foreach (XmlNode node in doc.SelectNodes("/OperationsBancairesAutoVac/OpeBancaireAutoVac"))
                        {
                            // For car records NameUser sits at index 11, after model, litres and
                            // odometer reading, so the filter looks there.
                            if (node.ChildNodes.Item(11).InnerText == user)
                            {
                                OpeBancaireAutoVacances opeBanc = new OpeBancaireAutoVacances();
                                opeBanc.Montant = double.Parse(node.ChildNodes.Item(0).InnerText);
                                opeBanc.DateOperation = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                                opeBanc.IsCredite = bool.Parse(node.ChildNodes.Item(2).InnerText);
                                opeBanc.Categorie = node.ChildNodes.Item(3).InnerText;
                                opeBanc.Lieu = node.ChildNodes.Item(4).InnerText;
                                opeBanc.Commentaire = node.ChildNodes.Item(5).InnerText;
                                opeBanc.NomCompteBancaire = node.ChildNodes.Item(6).InnerText;
                                opeBanc.SoldeCompteBancaire = double.Parse(node.ChildNodes.Item(7).InnerText);
                                opeBanc.ModeleVoiture = node.ChildNodes.Item(8).InnerText;
                                opeBanc.LitresAchetes = double.Parse(node.ChildNodes.Item(9).InnerText);
                                opeBanc.KmCompteur = double.Parse(node.ChildNodes.Item(10).InnerText);
                                opeBanc.NameUser = node.ChildNodes.Item(11).InnerText;
                                // Thirteen children means a Pdf follows NameUser.
                                if (node.ChildNodes.Count == 13)
                                {
                                    opeBanc.PdfLinked = node.ChildNodes.Item(12).InnerText;
                                }
                                listeOpeBancaires.Add(opeBanc);
                            }
                        }
                    }
                    year++;
                }
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-024", ex.Message, "Une erreur est survenue lors des opérations bancaires liées à un véhicules, effectuées pendant les vacances.", FilesManager.GetPathUser());
                return new List<OpeBancaireAutoVacances>();
            }
        }

        /// <summary>
        /// Retourne la liste des dépenses prévues
        /// </summary>
        /// <returns></returns>
        public List<DepensePrevue> ReadDepensesPrevues()
        {
            try
            {
                string path = GetPathUserParametres() + FILEDEPENSESPREVUES + XML_CODE;
                List<DepensePrevue> listeDP = new List<DepensePrevue>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    foreach (XmlNode node in doc.SelectNodes("/DepensesPrevues/DepensePrevue"))
                    {
                        string nom = node.ChildNodes.Item(0).InnerText;
                        DateTime firstTime = DateTime.Parse(node.ChildNodes.Item(1).InnerText);
                        double expectedAmount = double.Parse(node.ChildNodes.Item(2).InnerText);
                        double currentAmount = double.Parse(node.ChildNodes.Item(3).InnerText);
                        int countByYears = int.Parse(node.ChildNodes.Item(4).InnerText);
                        DateTime lastSpending = DateTime.Parse(node.ChildNodes.Item(5).InnerText);
                        string nameAccount = node.ChildNodes.Item(6).InnerText;

                        // Children 0 to 4 and 6 go through the constructor. Child 5, LastSpending,
                        // is assigned on the built object afterwards.
                        DepensePrevue dp = new DepensePrevue(nom, firstTime, expectedAmount, currentAmount, countByYears, nameAccount);
                        dp.LastSpending = lastSpending;
                        // Kept as a list, so planned expenses with the same name are all returned.
                        listeDP.Add(dp);
                    }
                }
                return listeDP;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-044", ex.Message, "Une erreur est survenue lors de la récupération des dépenses prévues.", FilesManager.GetPathUser());
                return new List<DepensePrevue>();
            }
        }

        /// <summary>
        /// Retourne la liste des prêts
        /// </summary>
        /// <returns></returns>
        public List<PretFinancier> ReadAllPrets()
        {
            try
            {
                string path = GetPathUserParametres() + FILEPRETSBANCAIRES + XML_CODE;
                List<PretFinancier> listePrets = new List<PretFinancier>();
                if (ExistsFile(GetPathUserParametres(), path))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);

                    // Each Pret holds eight children in the constructor order of PretFinancier,
                    // the order WriteInFilePrets appends them.
                    foreach (XmlNode node in doc.SelectNodes("/Prets/Pret"))
                    {
                        string nom = node.ChildNodes.Item(0).InnerText;
                        double montantEmprunte = double.Parse(node.ChildNodes.Item(1).InnerText);
                        double mensualite = double.Parse(node.ChildNodes.Item(2).InnerText);
                        int durée = int.Parse(node.ChildNodes.Item(3).InnerText);
                        bool isEnCours = bool.Parse(node.ChildNodes.Item(4).InnerText);
                        double montantVerse = double.Parse(node.ChildNodes.Item(5).InnerText);
                        int nbMensuVerses = int.Parse(node.ChildNodes.Item(6).InnerText);
                        DateTime dateDebut = DateTime.Parse(node.ChildNodes.Item(7).InnerText);

                        // Arguments in order: name, borrowed amount, monthly payment, duration in
                        // months, ongoing flag, amount paid, monthly payments made, start date.
                        PretFinancier pret = new PretFinancier(nom, montantEmprunte, mensualite, durée, isEnCours, montantVerse, nbMensuVerses, dateDebut);
                        listePrets.Add(pret);
                    }
                }
                return listePrets;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-049", ex.Message, "Une erreur est survenue lors de la récupération des prêts.", FilesManager.GetPathUser());
                return new List<PretFinancier>();
            }
        }

        #endregion

        #region Write data TO Xml file

        /// <summary>
        /// Tells whether fileName is among the entries Directory.GetFiles lists for path. The
        /// comparison is an exact ordinal string match, so fileName must be the full path as
        /// GetFiles returns it. A name that differs only in letter case or separator counts as
        /// absent. GetFiles throws when path does not exist, and with no catch here the exception
        /// reaches the caller's handler.
        /// </summary>
        public bool ExistsFile(string path, string fileName)
        {
            string[] listeFiles = Directory.GetFiles(path);
            int i = 0;
            // Linear scan that stops at the first match. i reaches the array length only when no
            // entry matched, which the test below turns into false.
            while (i<listeFiles.Length && listeFiles.ElementAt(i) != fileName)
            {
                i++;
            }
            if (i == listeFiles.Length)
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Creates fileName holding an XML declaration and an empty startElement root, but only
        /// when ExistsFile does not find it. An existing file is left as it is, whatever its root.
        /// Writers call this before Load so that a file is always there, then select startElement
        /// as the root, so the name passed here must match the one they look up.
        /// </summary>
        public void CreateXmlFile(string path, string fileName, string startElement)
        {
            if (!ExistsFile(path, fileName))
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                // fileName is the output path itself, so callers pass the full path. path is used
                // only for the existence check. Indent makes the saved file one element per line.
                XmlWriter xmlWriter = XmlWriter.Create(fileName, xmlWriterSettings);// à partir du fichier

                //écriture de la première ligne indiquant que c'est un document XML
                xmlWriter.WriteStartDocument();

                // je crée le node racine
                xmlWriter.WriteStartElement(startElement);

                // je le ferme
                xmlWriter.WriteEndElement();

                // je ferme mon objet pour sauvegarder mon fichier
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// Modifie la version de l'application dans le fichier de configuration.
        /// </summary>
        /// <param name="ver"></param>
        public void WriteFileVersionAppTallaVo(Version ver)
        {
            // A null version writes nothing and raises no error.
            if (ver != null)
            {
                string path = GetPathFichiers() + FILEPARAMAPP + XML_CODE;
                try
                {
                    string nodeCrea = "Version";
                    // Makes sure the file exists with a Version root before it is loaded. On the
                    // very first run this creates it.
                    CreateXmlFile(GetPathFichiers(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    // SelectSingleNode on the document resolves the root element by name. If the
                    // file exists with a different root, this is null, and the next line throws
                    // into the catch.
                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        // Clearing the root turns this into a full rewrite, so after saving the
                        // file holds exactly three children whatever it contained before.
                        root.RemoveAll();
                    }
                    XmlNode majVer = doc.CreateElement("Design");
                    // Major, Minor and Build are written as plain integers; Revision is not
                    // stored.
                    majVer.InnerText = ver.Major + "";
                    XmlNode minVer = doc.CreateElement("Functionality");
                    minVer.InnerText = ver.Minor + "";
                    XmlNode debugVer = doc.CreateElement("Debug");
                    debugVer.InnerText = ver.Build + "";

                    // Design, Functionality, Debug must stay in this order because
                    // ReadVersionAppComtaGen reads them by position.
                    root.AppendChild(majVer);
                    root.AppendChild(minVer);
                    root.AppendChild(debugVer);
                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-025", ex.Message, "Une erreur est survenue lors de la configuration de l'application.", FilesManager.GetPathFichiers());
                }
            }
        }

        /// <summary>
        /// Modifie la liste des comptes dans le fichier de configuration.
        /// </summary>
        /// <param name="listeComptes"></param>
        public void WriteFileComptes(List<CompteBancaire> listeComptes)
        {
            // Replaces the whole accounts file with listeComptes. An empty list leaves an empty
            // Comptes root, which ReadComptesBancaires reads as no accounts.
            if (listeComptes != null)
            {
                string path = GetPathUserParametres() + FILECPTESBANCAIRES + XML_CODE;
                try
                {
                    // This root name must match the first step of ReadComptesBancaires' XPath,
                    // /Comptes, or the reader finds no records.
                    string nodeCrea = "Comptes";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    // RemoveAll removes the root's attributes as well as its children, so the root
                    // keeps only what is appended below.
                    if (root.ChildNodes.Count > 0)
                    {
                        root.RemoveAll();
                    }


                    foreach (CompteBancaire compte in listeComptes)
                    {
                        XmlNode nom = doc.CreateElement("Name");
                        nom.InnerText = compte.Name;
                        XmlNode solde = doc.CreateElement("Solde");
                        // The balance is written with the current culture's number format, which
                        // ReadComptesBancaires expects when it parses the value back.
                        solde.InnerText = compte.SoldeActu + "";
                        XmlNode num = doc.CreateElement("NumeroCompte");
                        num.InnerText = compte.NumeroCompte;
                        XmlNode placement = doc.CreateElement("ComptePlacement");
                        placement.InnerText = compte.IsPlacement + "";
                        XmlNode credit = doc.CreateElement("CompteCredit");
                        credit.InnerText = compte.IsCredit + "";
                        XmlNode element = doc.CreateElement("Compte");

                        element.AppendChild(nom);
                        element.AppendChild(solde);
                        element.AppendChild(num);
                        // Credit is appended before placement, so ReadComptesBancaires reads
                        // IsCredit at index 3 and IsPlacement at index 4. The order in which the
                        // nodes are created above does not matter.
                        element.AppendChild(credit);
                        element.AppendChild(placement);

                        // Records are added only in memory. The file changes when the document is
                        // saved after the loop, so an exception inside the loop leaves the old
                        // file intact.
                        root.AppendChild(element);
                    }

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-026", ex.Message, "Une erreur est survenue lors de l'encodage des comptes bancaires.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Modifie la liste des voitures dans le fichier de configuration.
        /// </summary>
        /// <param name="listeVoitures"></param>
        public void WriteFileVoitures(List<Voiture> listeVoitures)
        {
            // Full rewrite of the cars file: model, plate and kilometres for each car, in the
            // order ReadVoitures reads them.
            if (listeVoitures != null)
            {
                string path = GetPathUserParametres() + FILEVOITURES + XML_CODE;
                try
                {
                    string nodeCrea = "Voitures";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        root.RemoveAll();
                    }

                    // Two cars with the same model are both written, and ReadVoitures, which adds
                    // by model, then fails and returns an empty dictionary.
                    foreach (Voiture voiture in listeVoitures)
                    {
                        XmlNode modele = doc.CreateElement("Modele");
                        modele.InnerText = voiture.Modele;
                        XmlNode plaque = doc.CreateElement("PlaqueImmatriculation");
                        plaque.InnerText = voiture.PlaqueImmatriculation;
                        XmlNode km = doc.CreateElement("KmParcourus");
                        km.InnerText = voiture.KmParcourus + "";

                        XmlNode element = doc.CreateElement("Voiture");

                        element.AppendChild(modele);
                        element.AppendChild(plaque);
                        element.AppendChild(km);

                        root.AppendChild(element);
                    }

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-027", ex.Message, "Une erreur est survenue lors de l'encodage des véhicules.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Modifie la liste des catégories dans le fichier de configuration.
        /// </summary>
        /// <param name="listeCategories"></param>
        public void WriteFileCategories(List<string> listeCategories)
        {
            // Full rewrite: the Categories root is emptied and one Categorie element per name is
            // appended, in list order.
            if (listeCategories != null)
            {
                string path = GetPathUserParametres() + FILECATEGORIES + XML_CODE;
                try
                {
                    string nodeCrea = "Categories";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        root.RemoveAll();
                    }

                    foreach (string catName in listeCategories)
                    {
                        XmlNode element = doc.CreateElement("Categorie");
                        // The name is stored as element text. Setting InnerText makes XmlDocument
                        // escape characters such as < or & on save, and InnerText gives them back
                        // unchanged on read.
                        element.InnerText = catName;
                        root.AppendChild(element);
                    }

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-028", ex.Message, "Une erreur est survenue lors de l'encodage des catégories.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistre la liste des utilisateurs de l'application en cours.
        /// </summary>
        /// <param name="listUsers"></param>
        public void WriteInFileAllUsers(List<User> listUsers)
        {
            // Rewrites the shared users file from listUsers. A null list writes nothing.
            if (listUsers != null)
            {
                string path = GetPathFichiers() + FILEUSERS + XML_CODE;
                try
                {
                    string nodeCrea = "Users";

                    CreateXmlFile(GetPathFichiers(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        root.RemoveAll();
                    }
                    // comme dans la liste le "user add ou no user sont les premieres cases"
                    if (listUsers.ElementAt(0).Name == UserManager.CREATE_USER || listUsers.ElementAt(0).Name == UserManager.NO_USER)
                    {
                        // Only the first entry is checked, against UserManager.CREATE_USER and
                        // NO_USER. RemoveAt changes the list the caller passed in, so the caller's
                        // list loses that entry too. An empty listUsers makes ElementAt(0) throw,
                        // and since nothing has been saved yet the file stays as it was.
                        listUsers.RemoveAt(0);
                    }
                    foreach (User u in listUsers)
                    {
                        XmlNode back = doc.CreateElement("BackgroundColor");
                        back.InnerText = u.CodeCouleur;

                        XmlNode police = doc.CreateElement("PoliceColor");
                        police.InnerText = u.CodeForeground;

                        XmlNode nom = doc.CreateElement("Name");
                        nom.InnerText = u.Name;

                        XmlNode folderName = doc.CreateElement("Folder");
                        folderName.InnerText = u.NameFolder;

                        XmlNode pathImage = doc.CreateElement("PathImg");
                        pathImage.InnerText = u.ImgUri;

                        XmlNode isBandeauUsed = doc.CreateElement("IsBandeauUsed");
                        isBandeauUsed.InnerText = u.IsBandeauUsed + "";

                        XmlNode folderOutput = doc.CreateElement("FolderOutput");
                        folderOutput.InnerText = u.FolderOutput;

                        XmlNode isRegisteredToNews = doc.CreateElement("IsRegisterToNews");
                        isRegisteredToNews.InnerText = u.IsRegisteredByMail + "";

                        XmlNode adrMail = doc.CreateElement("Mail");
                        adrMail.InnerText = u.AdrMail;

                        XmlNode element = doc.CreateElement("User");

                        // The append order is name, folder, image, foreground, background, banner
                        // flag, output folder, mail registration, mail, and ReadUsers depends on
                        // it. Always appending the last two gives every record nine children, so
                        // the mail fields are read back.
                        element.AppendChild(nom);
                        element.AppendChild(folderName);
                        element.AppendChild(pathImage);
                        element.AppendChild(police);
                        element.AppendChild(back);
                        element.AppendChild(isBandeauUsed);
                        element.AppendChild(folderOutput);
                        element.AppendChild(isRegisteredToNews);
                        element.AppendChild(adrMail);

                        root.AppendChild(element);
                    }

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-029", ex.Message, "Une erreur est survenue lors de l'encodage des utilisateurs.", FilesManager.GetPathFichiers());
                }
            }
        }

        /// <summary>
        /// Enregistrement des voitures supprimées dans un fichier.
        /// </summary>
        /// <param name="car"></param>
        public void WriteInFileVoituresDeleted(VoitureSupprimee car)
        {
            // Adds one record to the deleted-cars file without clearing the root, so earlier
            // deletions stay in the file.
            if (car != null)
            {
                string path = GetPathUserParametres() + FILEVOITURESDELETED + XML_CODE;
                try
                {
                    string nodeCrea = "VoituresSupprimees";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    XmlNode modele = doc.CreateElement("Modele");
                    modele.InnerText = car.Modele;
                    XmlNode plaque = doc.CreateElement("PlaqueImmatriculation");
                    plaque.InnerText = car.PlaqueImmatriculation;
                    XmlNode km = doc.CreateElement("KmParcourus");
                    km.InnerText = car.KmParcourus + "";
                    XmlNode date = doc.CreateElement("DateSuppression");
                    // The deletion date is written in the current culture's general date format
                    // and parsed back with DateTime.Parse.
                    date.InnerText = car.DateSuppression + "";

                    XmlNode element = doc.CreateElement("VoitureSupprimee");

                    element.AppendChild(modele);
                    element.AppendChild(plaque);
                    element.AppendChild(km);
                    element.AppendChild(date);

                    root.AppendChild(element);

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-030", ex.Message, "Une erreur est survenue lors de l'encodage de la voiture à supprimer.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistrement des comptes bancaires supprimés dans un fichier.
        /// </summary>
        /// <param name="compte"></param>
        public void WriteInFileCompteBancairesDeleted(CompteBancaireSupprime compte)
        {
            // Adds one deleted account: the same five children as WriteFileComptes followed by the
            // deletion date, the order ReadComptesBancairesSupprimes reads.
            if (compte != null)
            {
                string path = GetPathUserParametres() + FILECPTESBANCAIRESDELETED + XML_CODE;
                try
                {
                    string nodeCrea = "ComptesSupprimes";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    XmlNode nom = doc.CreateElement("Name");
                    nom.InnerText = compte.Name;
                    XmlNode solde = doc.CreateElement("Solde");
                    solde.InnerText = compte.SoldeActu + "";
                    XmlNode num = doc.CreateElement("NumeroCompte");
                    num.InnerText = compte.NumeroCompte;
                    XmlNode placement = doc.CreateElement("ComptePlacement");
                    placement.InnerText = compte.IsPlacement + "";
                    XmlNode credit = doc.CreateElement("CompteCredit");
                    credit.InnerText = compte.IsCredit + "";
                    XmlNode date = doc.CreateElement("DateSuppression");
                    date.InnerText = compte.DateSuppression + "";

                    XmlNode element = doc.CreateElement("Compte");

                    element.AppendChild(nom);
                    element.AppendChild(solde);
                    element.AppendChild(num);
                    // Credit comes before placement here too, keeping indices 3 and 4 aligned with
                    // the readers of both account files.
                    element.AppendChild(credit);
                    element.AppendChild(placement);
                    element.AppendChild(date);

                    root.AppendChild(element);

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-031", ex.Message, "Une erreur est survenue lors de l'encodage du compte à supprimer.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistrement d'un placement bancaire dans un fichier.
        /// </summary>
        /// <param name="placement"></param>
        public void WriteInFilePlacements(PlacementBancaire placement)
        {
            // Appends one investment and replaces nothing, so saving an investment already in the
            // file adds a second record with the same name.
            if (placement != null)
            {
                string path = GetPathUserParametres() + FILEPLACEMENTS + XML_CODE;
                try
                {
                    string nodeCrea = "PlacementsBancaires";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    XmlNode nom = doc.CreateElement("Name");
                    nom.InnerText = placement.NomPlacement;
                    XmlNode montantInvesti = doc.CreateElement("MontantInvesti");
                    montantInvesti.InnerText = placement.Montant + "";
                    XmlNode valeurActuelle = doc.CreateElement("ValeurActuelle");
                    valeurActuelle.InnerText = placement.ValeurActu + "";
                    XmlNode nomCompte = doc.CreateElement("NomCompte");
                    nomCompte.InnerText = placement.NomCompte;
                    XmlNode dateOperation = doc.CreateElement("DateOperation");
                    dateOperation.InnerText = placement.DateOperation + "";
                    XmlNode dateEcheance = doc.CreateElement("DateEcheance");
                    dateEcheance.InnerText = placement.DateEcheance + "";
                    XmlNode pdf = doc.CreateElement("Pdf");
                    pdf.InnerText = placement.PdfLinked;

                    XmlNode element = doc.CreateElement("PlacementBancaire");

                    element.AppendChild(nom);
                    element.AppendChild(montantInvesti);
                    element.AppendChild(valeurActuelle);
                    // DateOperation is appended before NomCompte, although the nodes are created
                    // the other way round. ReadPlacementsBancaires indexes by this append order.
                    element.AppendChild(dateOperation);
                    element.AppendChild(nomCompte);
                    element.AppendChild(dateEcheance);
                    // Pdf is always appended, so each record written here has seven children and
                    // ReadPlacementsBancaires reads PdfLinked.
                    element.AppendChild(pdf);

                    root.AppendChild(element);

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-032", ex.Message, "Une erreur est survenue lors de l'encodage du placement bancaire.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Modifie les paramètres de collecte des déchets dans le fichier de configuration.
        /// </summary>
        /// <param name="levee"></param>
        public void WriteFileParametresLeveePoubelle(LeveePoubelle levee)
        {
            // Replaces the single waste-collection settings record. The five values sit directly
            // under ParametreLevee, with no wrapping element.
            if (levee != null)
            {
                string path = GetPathUserParametres() + FILEPARAMLEVEEPOUBELLE + XML_CODE;
                try
                {
                    string nodeCrea = "ParametreLevee";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        root.RemoveAll();
                    }
                    XmlNode nbPassage = doc.CreateElement("NbPassages");
                    nbPassage.InnerText = levee.NbPassages + "";

                    XmlNode nbKg = doc.CreateElement("NbKg");
                    nbKg.InnerText = levee.NbKg + "";

                    XmlNode prixComplKg = doc.CreateElement("PrixKgSuppl");
                    prixComplKg.InnerText = levee.PrixKgSuppl + "";

                    XmlNode prixComplPassage = doc.CreateElement("PrixPassageSuppl");
                    prixComplPassage.InnerText = levee.PrixPassageSuppl + "";

                    XmlNode cotisation = doc.CreateElement("TaxeCommunale");
                    cotisation.InnerText = levee.TaxeCommunale + "";
                    // The append order must stay as ReadParametresLeveePoubelle indexes it:
                    // passages, kilograms, extra-kilogram price, extra-passage price, tax.
                    root.AppendChild(nbPassage);
                    root.AppendChild(nbKg);
                    root.AppendChild(prixComplKg);
                    root.AppendChild(prixComplPassage);
                    root.AppendChild(cotisation);
                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-033", ex.Message, "Une erreur est survenue lors de l'encodage des paramètres de collecte des déchets.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistre la taxe communale dans la collecte des déchets.
        /// </summary>
        /// <param name="taxe"></param>
        /// <param name="year"></param>
        public void WriteTaxeCommunaleInFileLeveesPoubelles(double taxe, int year)
        {
            // The per-year collection file is shared with WriteInFileLeveesPoubelles. Its Infos
            // root holds TaxeCommunale first and the Levees container after it.
            string path = GetPathUserParametres();
            string nomFichier = CreateNameFileWithDate(FILELEVEEPOUBELLE, year) + XML_CODE;
            // A missing user parameter folder skips the whole write silently, without even
            // building an error.
            if (Directory.Exists(path))
            {
                try
                {
                    path += nomFichier;
                    string nodeCrea = "Infos";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    if (root.ChildNodes.Count > 0)
                    {
                        // Only the first child is inspected. If it is TaxeCommunale its text is
                        // replaced; otherwise a new TaxeCommunale is put in front.
                        if (root.ChildNodes.Item(0).Name == "TaxeCommunale")
                        {
                            root.ChildNodes.Item(0).InnerText = taxe + "";
                        }
                        else
                        {
                            XmlNode taxeCommunale = doc.CreateElement("TaxeCommunale");
                            taxeCommunale.InnerText = taxe + "";
                            // Prepending keeps the tax as child 0 when Levees already exists. For
                            // example, Infos holding only Levees becomes TaxeCommunale then
                            // Levees.
                            root.PrependChild(taxeCommunale);
                        }
                    }
                    else
                    {
                        XmlNode taxeCommunale = doc.CreateElement("TaxeCommunale");
                        taxeCommunale.InnerText = taxe + "";
                        root.PrependChild(taxeCommunale);
                    }

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-034", ex.Message, "Une erreur est survenue lors de l'encodage de la taxe communale.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistre la collecte des déchets.
        /// </summary>
        /// <param name="levee"></param>
        public void WriteInFileLeveesPoubelles(LeveePoubelle levee)
        {
            // The year of DateLevee picks the file, so each collection is stored with the other
            // collections of the same calendar year.
            string path = GetPathUserParametres();
            string nomFichier = CreateNameFileWithDate(FILELEVEEPOUBELLE, levee.DateLevee.Year) + XML_CODE;
            if (Directory.Exists(path))
            {
                try
                {
                    path += nomFichier;
                    string nodeCrea = "Infos";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    XmlNode nodeLevee = null;
                    // Finds or creates the Levees container. With two or more children, child 1 is
                    // taken, relying on the layout TaxeCommunale then Levees that the tax writer
                    // keeps. With one child, it is reused if named Levees; otherwise Levees is
                    // appended after it. With none, Levees is created.
                    if (root.ChildNodes.Count > 0)
                    {
                        if (root.ChildNodes.Count > 1)
                        {
                            nodeLevee = root.ChildNodes.Item(1);
                        }
                        else
                        {
                            if (root.ChildNodes.Item(0).Name == "Levees")
                            {
                                nodeLevee = root.ChildNodes.Item(0);
                            }
                            else
                            {
                                nodeLevee = doc.CreateElement("Levees");
                                // For a file holding only the tax, this gives TaxeCommunale then
                                // Levees, the layout the two-child branch above expects on later
                                // calls.
                                root.AppendChild(nodeLevee);
                            }
                        }
                    }
                    else
                    {
                        nodeLevee = doc.CreateElement("Levees");
                        root.AppendChild(nodeLevee);
                    }
                    XmlNode kg = doc.CreateElement("NbKg");
                    kg.InnerText = levee.NbKg + "";
                    XmlNode cout = doc.CreateElement("CoutLevee");
                    cout.InnerText = levee.CoutLevee + "";
                    XmlNode date = doc.CreateElement("DateLevee");
                    date.InnerText = levee.DateLevee + "";

                    XmlNode element = doc.CreateElement("Levee");
                    element.AppendChild(kg);
                    element.AppendChild(cout);
                    element.AppendChild(date);
                    // Each call appends one Levee holding kilograms, cost and date, in the order
                    // ReadLeveesPoubelles reads them.
                    nodeLevee.AppendChild(element);

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-035", ex.Message, "Une erreur est survenue lors de l'encodage de la collecte de déchets.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistre une opération bancaire dans un fichier en fonction de l'année.
        /// </summary>
        /// <param name="opeBanc"></param>
        public void WriteInFileOpeBancaire(OperationBancaire opeBanc)
        {
            // Appends one operation to the file of its own year, chosen from DateOperation.Year.
            // ReadOperationsBancaires then finds it whenever that year lies in the requested
            // range.
            if (opeBanc != null)
            {
                string path = GetPathUserParametres();
                string nomFichier = CreateNameFileWithDate(FILEOPESBANCAIRES, opeBanc.DateOperation.Year) + XML_CODE;
                // A missing parameter folder skips the write silently. CreateXmlFile is reached
                // only when the folder exists.
                if (Directory.Exists(path))
                {
                    try
                    {
                        path += nomFichier;
                        string nodeCrea = "OperationsBancaires";

                        CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        // Unlike the full-list writers, append writers never clear the root, so
                        // each call adds one more record after those already present.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        XmlNode banc = doc.CreateElement("NomCompteBancaire");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaire");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";

                        XmlNode element = doc.CreateElement("OpeBancaire");

                        // NomCompteBancaire is appended seventh, although it is created first.
                        // Readers index by this append order.
                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);

                        // Pdf is added only when PdfLinked is set. Records therefore have eight or
                        // nine children, and the reader checks for exactly nine.
                        if (opeBanc.PdfLinked != null)
                        {
                            XmlNode pdf = doc.CreateElement("Pdf");
                            pdf.InnerText = opeBanc.PdfLinked;
                            element.AppendChild(pdf);
                        }

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-036", ex.Message, "Une erreur est survenue lors de l'encodage de l'opération bancaire.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Car version of WriteInFileOpeBancaire. It writes to the per-year car file, with model,
        /// litres and odometer reading after the balance.
        /// </summary>
        public void WriteInFileOpeBancaireAuto(OperationBancaireAuto opeBanc)
        {
            if (opeBanc != null)
            {
                string path = GetPathUserParametres();
                string nomFichier = CreateNameFileWithDate(FILEOPESAUTO, opeBanc.DateOperation.Year) + XML_CODE;
                if (Directory.Exists(path))
                {
                    try
                    {
                        path += nomFichier;
                        string nodeCrea = "OperationsBancairesAuto";

                        CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        XmlNode banc = doc.CreateElement("NomCompteBancaire");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaire");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";
                        XmlNode modele = doc.CreateElement("ModeleVoiture");
                        modele.InnerText = opeBanc.ModeleVoiture;
                        XmlNode lts = doc.CreateElement("LitresAchetes");
                        lts.InnerText = opeBanc.LitresAchetes + "";
                        XmlNode km = doc.CreateElement("KmCompteur");
                        km.InnerText = opeBanc.KmCompteur + "";

                        XmlNode element = doc.CreateElement("OpeBancaireAuto");

                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);
                        element.AppendChild(modele);
                        element.AppendChild(lts);
                        element.AppendChild(km);

                        // An optional twelfth child, the case that ReadOperationsBancairesAuto
                        // checks for with its count of twelve.
                        if (opeBanc.PdfLinked != null)
                        {
                            XmlNode pdf = doc.CreateElement("Pdf");
                            pdf.InnerText = opeBanc.PdfLinked;
                            element.AppendChild(pdf);
                        }

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-037", ex.Message, "Une erreur est survenue lors de l'encodage de l'opération bancaire liée à un véhicule.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Appends a named template. A template whose NomTemplate is empty is not stored. The name
        /// is not compared with existing records, so a second save with the same name adds a second
        /// record.
        /// </summary>
        public void WriteInFileTemplateOpeBancaire(TemplateOperationBancaire opeBanc)
        {
            if (opeBanc != null && opeBanc.NomTemplate != string.Empty)
            {
                string path = GetPathUserParametres();
                if (Directory.Exists(path))
                {
                    try
                    {
                        path = path + FILETEMPLATEOPESBANCAIRES + XML_CODE;
                        string nodeCrea = "Templates";

                        CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        XmlNode banc = doc.CreateElement("NomCompteBancaire");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaire");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";
                        XmlNode nom = doc.CreateElement("NomTemplate");
                        nom.InnerText = opeBanc.NomTemplate;
                        XmlNode dp = doc.CreateElement("NomDepensePrevue");
                        dp.InnerText = opeBanc.NomDepensePrevue;
                        XmlNode pr = doc.CreateElement("NomPret");
                        pr.InnerText = opeBanc.NomPret;

                        XmlNode element = doc.CreateElement("DataTemplate");

                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);
                        element.AppendChild(nom);
                        // NomDepensePrevue and NomPret are always appended, giving eleven
                        // children, so both optional reads in ReadTemplatesOperationsBancaires
                        // apply.
                        element.AppendChild(dp);
                        element.AppendChild(pr);

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-038", ex.Message, "Une erreur est survenue lors de l'encodage d'un template d'opération bancaire.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Car version of WriteInFileTemplateOpeBancaire. It writes fourteen children, with the
        /// template name at index 11 and the two optional names after it.
        /// </summary>
        public void WriteInFileTemplateOpeBancaireAuto(TemplateOperationBancaireAuto opeBanc)
        {
            if (opeBanc != null && opeBanc.NomTemplate != string.Empty)
            {
                string path = GetPathUserParametres();
                if (Directory.Exists(path))
                {
                    try
                    {
                        path += FILETEMPLATEOPESAUTO + XML_CODE;
                        string nodeCrea = "Templates";

                        CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        XmlNode banc = doc.CreateElement("NomCompteBancaire");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaire");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";
                        XmlNode modele = doc.CreateElement("ModeleVoiture");
                        modele.InnerText = opeBanc.ModeleVoiture;
                        XmlNode lts = doc.CreateElement("LitresAchetes");
                        lts.InnerText = opeBanc.LitresAchetes + "";
                        XmlNode km = doc.CreateElement("KmCompteur");
                        km.InnerText = opeBanc.KmCompteur + "";
                        XmlNode nom = doc.CreateElement("NomTemplate");
                        nom.InnerText = opeBanc.NomTemplate;
                        XmlNode dp = doc.CreateElement("NomDepensePrevue");
                        dp.InnerText = opeBanc.NomDepensePrevue;
                        XmlNode pr = doc.CreateElement("NomPret");
                        pr.InnerText = opeBanc.NomPret;

                        XmlNode element = doc.CreateElement("DataTemplate");

                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);
                        element.AppendChild(modele);
                        element.AppendChild(lts);
                        element.AppendChild(km);
                        element.AppendChild(nom);
                        element.AppendChild(dp);
                        element.AppendChild(pr);

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-039", ex.Message, "Une erreur est survenue lors de l'encodage d'un template d'opération bancaire liée à un véhicule.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Stores a transfer template. Both the template name and the credited account must be
        /// non-empty, otherwise nothing is written.
        /// </summary>
        public void WriteInFileTemplateOpeInterne(OperationBancaireInterne opeBanc)
        {
            if (opeBanc != null && (opeBanc.NomTemplate != string.Empty && opeBanc.NomCompteCredite != string.Empty))
            {
                string path = GetPathUserParametres();
                if (Directory.Exists(path))
                {
                    try
                    {
                        path += FILETEMPLATEOPESINTERNES + XML_CODE;
                        string nodeCrea = "Templates";

                        CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        // The debited account uses its own element name, but the reader looks only
                        // at positions, so what matters is that it is appended seventh.
                        XmlNode banc = doc.CreateElement("NomCompteBancaireDebit");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaireDebit");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";
                        XmlNode bancCredit = doc.CreateElement("NomCompteBancaireCredit");
                        bancCredit.InnerText = opeBanc.NomCompteCredite;
                        XmlNode nom = doc.CreateElement("NomTemplate");
                        nom.InnerText = opeBanc.NomTemplate;
                        XmlNode dp = doc.CreateElement("NomDepensePrevue");
                        dp.InnerText = opeBanc.NomDepensePrevue;

                        XmlNode element = doc.CreateElement("DataTemplate");

                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);
                        // The credited account comes right after the debit balance and before the
                        // template name, at index 8, as ReadTemplatesOperationsBancairesInternes
                        // expects.
                        element.AppendChild(bancCredit);
                        element.AppendChild(nom);
                        element.AppendChild(dp);

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-040", ex.Message, "Une erreur est survenue lors de l'encodage d'un template d'opération bancaire interne.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Enregistre un utilisateur de l'application.
        /// </summary>
        /// <param name="newUser"></param>
        public void WriteInFileUsers(User newUser)
        {
            // Appends one user to the shared users file, with the same nine children in the same
            // order as WriteInFileAllUsers. A null newUser throws on its first field access, the
            // catch handles it, and the file is unchanged.
            string path = GetPathFichiers() + FILEUSERS + XML_CODE;
            try
            {
                string nodeCrea = "Users";

                CreateXmlFile(GetPathFichiers(), path, nodeCrea);

                // je crée un document XML
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);// charge le document XML depuis le disque dur.

                XmlNode root = doc.SelectSingleNode(nodeCrea);
                XmlNode back = doc.CreateElement("BackgroundColor");
                back.InnerText = newUser.CodeCouleur;

                XmlNode police = doc.CreateElement("PoliceColor");
                police.InnerText = newUser.CodeForeground;

                XmlNode nom = doc.CreateElement("Name");
                nom.InnerText = newUser.Name;

                XmlNode folderName = doc.CreateElement("Folder");
                folderName.InnerText = newUser.NameFolder;

                XmlNode pathImage = doc.CreateElement("PathImg");
                pathImage.InnerText = newUser.ImgUri;

                XmlNode isBandeauUsed = doc.CreateElement("IsBandeauUsed");
                isBandeauUsed.InnerText = newUser.IsBandeauUsed + "";

                XmlNode folderOutput = doc.CreateElement("FolderOutput");
                folderOutput.InnerText = newUser.FolderOutput;

                XmlNode isRegisteredToNews = doc.CreateElement("IsRegisterToNews");
                isRegisteredToNews.InnerText = newUser.IsRegisteredByMail + "";

                XmlNode adrMail = doc.CreateElement("Mail");
                adrMail.InnerText = newUser.AdrMail;

                XmlNode element = doc.CreateElement("User");

                element.AppendChild(nom);
                element.AppendChild(folderName);
                element.AppendChild(pathImage);
                element.AppendChild(police);
                element.AppendChild(back);
                element.AppendChild(isBandeauUsed);
                element.AppendChild(folderOutput);
                element.AppendChild(isRegisteredToNews);
                element.AppendChild(adrMail);

                root.AppendChild(element);

                // sauvegarde le tout
                doc.Save(path);
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-041", ex.Message, "Une erreur est survenue lors de l'encodage d'un utilisateur.", FilesManager.GetPathFichiers());
            }
        }

        /// <summary>
        /// Enregistre une opération bancaire dans un fichier en fonction de l'année, lors des vacances.
        /// </summary>
        /// <param name="opeBanc"></param>
        public void WriteInFileOpeBancaireVacances(OpeBancaireVacances opeBanc)
        {
            // Appends a holiday operation to the per-year file under GetPathHolidays, tagged with
            // NameUser so that ReadOperationsBancairesVacances can keep only one user's records.
            if (opeBanc != null)
            {
                string path = GetPathHolidays();
                string nomFichier = CreateNameFileWithDate(FILEOPESBANCAIRESVACANCES, opeBanc.DateOperation.Year) + XML_CODE;
                if (Directory.Exists(path))
                {
                    try
                    {
                        path += nomFichier;
                        string nodeCrea = "OperationsBancairesVac";

                        CreateXmlFile(GetPathHolidays(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        XmlNode banc = doc.CreateElement("NomCompteBancaire");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaire");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";
                        XmlNode name = doc.CreateElement("NameUser");
                        name.InnerText = opeBanc.NameUser;

                        XmlNode element = doc.CreateElement("OpeBancaireVac");

                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);
                        // NameUser is the ninth child, the index the reader filters on. Pdf
                        // follows it only when set.
                        element.AppendChild(name);

                        if (opeBanc.PdfLinked != null)
                        {
                            XmlNode pdf = doc.CreateElement("Pdf");
                            pdf.InnerText = opeBanc.PdfLinked;
                            element.AppendChild(pdf);
                        }

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-042", ex.Message, "Une erreur est survenue lors de l'opération bancaire pendant les vacances.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Car version of the holiday writer. NameUser comes twelfth, after model, litres and
        /// odometer reading, and Pdf is an optional thirteenth child.
        /// </summary>
        public void WriteInFileOpeBancaireAutoVacances(OpeBancaireAutoVacances opeBanc)
        {
            if (opeBanc != null)
            {
                string path = GetPathHolidays();
                string nomFichier = CreateNameFileWithDate(FILEOPESAUTOVACANCES, opeBanc.DateOperation.Year) + XML_CODE;
                if (Directory.Exists(path))
                {
                    try
                    {
                        path += nomFichier;
                        string nodeCrea = "OperationsBancairesAutoVac";

                        CreateXmlFile(GetPathHolidays(), path, nodeCrea);

                        // je crée un document XML
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);// charge le document XML depuis le disque dur.
                        XmlNode root = doc.SelectSingleNode(nodeCrea);

                        XmlNode banc = doc.CreateElement("NomCompteBancaire");
                        banc.InnerText = opeBanc.NomCompteBancaire;
                        XmlNode montant = doc.CreateElement("Montant");
                        montant.InnerText = opeBanc.Montant + "";
                        XmlNode date = doc.CreateElement("DateOperation");
                        date.InnerText = opeBanc.DateOperation + "";
                        XmlNode credite = doc.CreateElement("IsCredite");
                        credite.InnerText = opeBanc.IsCredite + "";
                        XmlNode cat = doc.CreateElement("Categorie");
                        cat.InnerText = opeBanc.Categorie;
                        XmlNode lieu = doc.CreateElement("Lieu");
                        lieu.InnerText = opeBanc.Lieu;
                        XmlNode comment = doc.CreateElement("Commentaire");
                        comment.InnerText = opeBanc.Commentaire;
                        XmlNode solde = doc.CreateElement("SoldeCompteBancaire");
                        solde.InnerText = opeBanc.SoldeCompteBancaire + "";
                        XmlNode modele = doc.CreateElement("ModeleVoiture");
                        modele.InnerText = opeBanc.ModeleVoiture;
                        XmlNode lts = doc.CreateElement("LitresAchetes");
                        lts.InnerText = opeBanc.LitresAchetes + "";
                        XmlNode km = doc.CreateElement("KmCompteur");
                        km.InnerText = opeBanc.KmCompteur + "";
                        XmlNode nameUser = doc.CreateElement("NameUser");
                        nameUser.InnerText = opeBanc.NameUser;

                        XmlNode element = doc.CreateElement("OpeBancaireAutoVac");

                        element.AppendChild(montant);
                        element.AppendChild(date);
                        element.AppendChild(credite);
                        element.AppendChild(cat);
                        element.AppendChild(lieu);
                        element.AppendChild(comment);
                        element.AppendChild(banc);
                        element.AppendChild(solde);
                        element.AppendChild(modele);
                        element.AppendChild(lts);
                        element.AppendChild(km);
                        element.AppendChild(nameUser);

                        if (opeBanc.PdfLinked != null)
                        {
                            XmlNode pdf = doc.CreateElement("Pdf");
                            pdf.InnerText = opeBanc.PdfLinked;
                            element.AppendChild(pdf);
                        }

                        root.AppendChild(element);

                        // sauvegarde le tout
                        doc.Save(path);
                    }
                    catch (Exception ex)
                    {
                        TallaVoException exception = new TallaVoException("ICG-043", ex.Message, "Une erreur est survenue lors de l'opération bancaire liée à un véhicule pendant les vacances.", FilesManager.GetPathUser());
                    }
                }
            }
        }

        /// <summary>
        /// Appends one planned expense without touching existing ones. WriteFileDepensesPrevues
        /// calls it for each item after emptying the file.
        /// </summary>
        public void WriteInFileDepensesPrevues(DepensePrevue depense)
        {
            if (depense != null)
            {
                string path = GetPathUserParametres() + FILEDEPENSESPREVUES + XML_CODE;
                try
                {
                    string nodeCrea = "DepensesPrevues";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    XmlNode nomDepense = doc.CreateElement("NomDepense");
                    nomDepense.InnerText = depense.NomDepense;
                    XmlNode dateFirstTime = doc.CreateElement("DateFirstTime");
                    dateFirstTime.InnerText = depense.DateFirstTime + "";
                    XmlNode expectedAmount = doc.CreateElement("ExpectedAmount");
                    expectedAmount.InnerText = depense.ExpectedAmount + "";
                    XmlNode currentAmount = doc.CreateElement("CurrentAmount");
                    currentAmount.InnerText = depense.CurrentAmount+"";
                    XmlNode countByYears = doc.CreateElement("CountByYears");
                    countByYears.InnerText = depense.CountByYears + ""; 
                    XmlNode lastSpending = doc.CreateElement("LastSpending");
                    lastSpending.InnerText = depense.LastSpending + "";
                    XmlNode nomCompte = doc.CreateElement("NomCompte");
                    nomCompte.InnerText = depense.AccountName;

                    XmlNode element = doc.CreateElement("DepensePrevue");

                    // The order follows ReadDepensesPrevues: name, first date, expected amount,
                    // current amount, count, last spending, account. Only the element name and
                    // append order count.
                    element.AppendChild(nomDepense);
                    element.AppendChild(dateFirstTime);
                    element.AppendChild(expectedAmount);
                    element.AppendChild(currentAmount);
                    element.AppendChild(countByYears);
                    element.AppendChild(lastSpending);
                    element.AppendChild(nomCompte);

                    root.AppendChild(element);

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-045", ex.Message, "Une erreur est survenue lors de l'encodage d'une dépense prévue.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistrement des dépenses prévues dans un fichier.
        /// </summary>
        /// <param name="listeDepensePrevue"></param>
        public void WriteFileDepensesPrevues(List<DepensePrevue> listeDepensePrevue)
        {
            // Replaces the planned-expense file by emptying it on disk, then appending each item
            // through WriteInFileDepensesPrevues.
            if (listeDepensePrevue != null)
            {
                string path = GetPathUserParametres() + FILEDEPENSESPREVUES + XML_CODE;
                try
                {
                    string nodeCrea = "DepensesPrevues";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        // je vide la node
                        root.RemoveAll();
                    }
                    // This save must happen before the loop. Each WriteInFileDepensesPrevues call
                    // reloads the file from disk, so without it the old records would still be
                    // there and the new list would be added after them.
                    doc.Save(path);

                    foreach (DepensePrevue depense in listeDepensePrevue)
                    {
                        // Each call opens, appends and saves the file once, so n items mean n
                        // load-and-save rounds. A failing item is caught inside that call, and the
                        // loop goes on with the next one.
                        WriteInFileDepensesPrevues(depense);
                    }
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-046", ex.Message, "Une erreur est survenue lors de l'encodage des dépenses prévues.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistrement des prêts dans un fichier.
        /// </summary>
        /// <param name="listePrets"></param>
        public void WriteFilePrets(List<PretFinancier> listePrets)
        {
            // Same empty-then-append scheme for loans, with each record written through
            // WriteInFilePrets.
            if (listePrets != null)
            {
                string path = GetPathUserParametres() + FILEPRETSBANCAIRES + XML_CODE;
                try
                {
                    string nodeCrea = "Prets";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);
                    if (root.ChildNodes.Count > 0)
                    {
                        // je vide la node
                        root.RemoveAll();
                    }
                    // Saved before the loop for the same reason as in WriteFileDepensesPrevues:
                    // WriteInFilePrets reads the file from disk on every call.
                    doc.Save(path);

                    foreach (PretFinancier pret in listePrets)
                    {
                        WriteInFilePrets(pret);
                    }
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-047", ex.Message, "Une erreur est survenue lors de l'encodage des prêts.", FilesManager.GetPathUser());
                }
            }
        }

        /// <summary>
        /// Enregistrement d'un prêt dans un fichier.
        /// </summary>
        /// <param name="pret"></param>
        public void WriteInFilePrets(PretFinancier pret)
        {
            // Appends one loan to the loans file. Records already there are kept, so
            // WriteFilePrets empties the file before calling this for a full rewrite.
            if (pret != null)
            {
                string path = GetPathUserParametres() + FILEPRETSBANCAIRES + XML_CODE;
                try
                {
                    string nodeCrea = "Prets";

                    CreateXmlFile(GetPathUserParametres(), path, nodeCrea);

                    // je crée un document XML
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);// charge le document XML depuis le disque dur.

                    XmlNode root = doc.SelectSingleNode(nodeCrea);

                    XmlNode nomPret = doc.CreateElement("NomPret");
                    nomPret.InnerText = pret.NomPret;
                    XmlNode montantEmprunte = doc.CreateElement("MontantEmprunte");
                    montantEmprunte.InnerText = pret.MontantEmprunt + "";
                    XmlNode mensualite = doc.CreateElement("Mensualite");
                    mensualite.InnerText = pret.MensualiteTh + "";
                    XmlNode dureeNbMois = doc.CreateElement("DureeNbMois");
                    dureeNbMois.InnerText = pret.DureeNbMois + "";
                    XmlNode enCours = doc.CreateElement("EnCours");
                    enCours.InnerText = pret.IsEnCours + "";
                    XmlNode montantVerse = doc.CreateElement("MontantVerse");
                    montantVerse.InnerText = pret.MontantVerse + "";
                    XmlNode nbMensualitesPayees = doc.CreateElement("NbMensualitesPayees");
                    nbMensualitesPayees.InnerText = pret.NbMensualitesPayees + "";
                    XmlNode datePret = doc.CreateElement("DatePret");
                    datePret.InnerText = pret.DatePret + "";

                    XmlNode element = doc.CreateElement("Pret");

                    // The order must match the constructor arguments that ReadAllPrets passes by
                    // index: name, amount borrowed, monthly payment, months, ongoing flag, amount
                    // paid, payments made, start date.
                    element.AppendChild(nomPret);
                    element.AppendChild(montantEmprunte);
                    element.AppendChild(mensualite);
                    element.AppendChild(dureeNbMois);
                    element.AppendChild(enCours);
                    element.AppendChild(montantVerse);
                    element.AppendChild(nbMensualitesPayees);
                    element.AppendChild(datePret);

                    root.AppendChild(element);

                    // sauvegarde le tout
                    doc.Save(path);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-048", ex.Message, "Une erreur est survenue lors de l'encodage d'un prêt.", FilesManager.GetPathUser());
                }
            }
        }
        #endregion
    }
}
