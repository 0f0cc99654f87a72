/*
 * Tracks how many of each euro note and coin a user has counted, keeps a total text up to date and
 * can export the breakdown as a PDF. Each of the fifteen count properties rejects a negative value
 * by showing an error and resetting itself to zero, and then calls CalculSolde. Because of that,
 * MsgSolde matches the current counts after any assignment made through a property. InitGen zeroes
 * every count and restores the default image; it runs at construction, when the ViderTirelire
 * command fires and when a logout message arrives. CreatePDF reads the same counts and MsgSolde to
 * build an HTML page, asks the user for a file name and hands the page to the file service, which
 * writes it into the current user's output folder.
 */
using System;
using System.Windows.Input;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using TallaVo.Languages;
using ServicesGeneraux.Model;
using ITallaVo.Services.Interfaces;

namespace TallaVo.ViewModel.Outils
{
    /// <summary>
    /// Classe CalculateurMonnaieViewModel
    /// </summary>
    public class CalculateurMonnaieViewModel : AbsTallaVoViewModel
    {

        /// <summary>
        /// Count of 500 € notes. This field and the fourteen below it each hold the count for one
        /// denomination. Each one is written only by its own property setter, which keeps it at
        /// zero or above.
        /// </summary>
        private int billet500;

        private int billet200;

        private int billet100;

        private int billet50;

        private int billet20;

        private int billet10;

        private int billet5;

        /// <summary>
        /// Coin counts start here; CalculSolde weights piece050 down to piece001 as 0,50 € down to
        /// 0,01 €.
        /// </summary>
        private int piece2;

        private int piece1;

        private int piece050;

        private int piece020;

        private int piece010;

        private int piece005;

        private int piece002;

        private int piece001;

        /// <summary>
        /// Total shown to the user, such as "0 €" after InitGen or the text built by CalculSolde;
        /// CreatePDF copies it into the exported total line.
        /// </summary>
        private string msgSolde;

        /// <summary>
        /// Reset command; the constructor assigns a RelayCommand that runs InitGen.
        /// </summary>
        private ICommand viderTirelire;

        /// <summary>
        /// Image path that InitGen sets to ImagesManager.IMG_PACTOLE; no other code here changes
        /// it.
        /// </summary>
        private string uriTirelire;

        #region Getters/Setters
        public ICommand ViderTirelire
        {
            get
            {
                return viderTirelire;
            }
            set
            {
                viderTirelire = value;
            }
        }

        public string UriTirelire
        {
            get
            {
                return uriTirelire;
            }
            set
            {
                uriTirelire = value;
            }
        }

        public string MsgSolde
        {
            get
            {
                return msgSolde;
            }
            set
            {
                msgSolde = value;
                // Raises the change notification so a bound view shows the new total after every
                // CalculSolde run.
                this.RaisePropertyChanged("MsgSolde");
            }
        }

        /// <summary>
        /// Count of 0,01 € coins, weighted by 0.01 in CalculSolde.
        /// </summary>
        public int Piece001
        {
            get
            {
                return piece001;
            }
            // Every count setter follows this pattern. A negative value goes to the catch block,
            // which shows an error, forces the count to 0 and notifies the view. A zero or
            // positive value is stored and notified. For example, assigning -3 leaves the count at
            // 0 and removes this coin from the total, while assigning 4 stores 4 and adds 0.04 €
            // to the total.
            set
            {
                try
                {
                    // Throwing here sends negative input to the shared error path below instead of
                    // storing it.
                    if (value < 0)
                        throw new Exception();

                    piece001 = value;
                    this.RaisePropertyChanged("Piece001");
                }
                catch (Exception )
                {
                    // The error is shown before the reset, so the user sees why the entry went
                    // back to 0.
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece001 = 0;
                    // Notifies even on reset, so a bound view reads back 0 instead of keeping the
                    // rejected entry.
                    this.RaisePropertyChanged("Piece001");
                }
                // Runs after both branches, so the total is recomputed whether the value was
                // accepted or reset.
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 0,02 € coins; it is validated and triggers recalculation in the same way as
        /// Piece001.
        /// </summary>
        public int Piece002
        {
            get
            {
                return piece002;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece002 = value;
                    this.RaisePropertyChanged("Piece002");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece002 = 0;
                    this.RaisePropertyChanged("Piece002");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 0,05 € coins; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Piece005
        {
            get
            {
                return piece005;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece005 = value;
                    this.RaisePropertyChanged("Piece005");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece005 = 0;
                    this.RaisePropertyChanged("Piece005");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 0,10 € coins; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Piece010
        {
            get
            {
                return piece010;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece010 = value;
                    this.RaisePropertyChanged("Piece010");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece010 = 0;
                    this.RaisePropertyChanged("Piece010");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 0,20 € coins; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Piece020
        {
            get
            {
                return piece020;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece020 = value;
                    this.RaisePropertyChanged("Piece020");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece020 = 0;
                    this.RaisePropertyChanged("Piece020");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 0,50 € coins; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Piece050
        {
            get
            {
                return piece050;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece050 = value;
                    this.RaisePropertyChanged("Piece050");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece050 = 0;
                    this.RaisePropertyChanged("Piece050");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 1 € coins; CalculSolde weights it by 1.0 and CreatePDF prints the count as its
        /// amount.
        /// </summary>
        public int Piece1
        {
            get
            {
                return piece1;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece1 = value;
                    this.RaisePropertyChanged("Piece1");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece1 = 0;
                    this.RaisePropertyChanged("Piece1");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 2 € coins; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Piece2
        {
            get
            {
                return piece2;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    piece2 = value;
                    this.RaisePropertyChanged("Piece2");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    piece2 = 0;
                    this.RaisePropertyChanged("Piece2");
                }
                this.CalculSolde();
            }
        }


        /// <summary>
        /// Count of 5 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet5
        {
            get
            {
                return billet5;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet5 = value;
                    this.RaisePropertyChanged("Billet5");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet5 = 0;
                    this.RaisePropertyChanged("Billet5");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 10 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet10
        {
            get
            {
                return billet10;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet10 = value;
                    this.RaisePropertyChanged("Billet10");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet10 = 0;
                    this.RaisePropertyChanged("Billet10");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 20 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet20
        {
            get
            {
                return billet20;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet20 = value;
                    this.RaisePropertyChanged("Billet20");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet20 = 0;
                    this.RaisePropertyChanged("Billet20");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 50 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet50
        {
            get
            {
                return billet50;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet50 = value;
                    this.RaisePropertyChanged("Billet50");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet50 = 0;
                    this.RaisePropertyChanged("Billet50");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 500 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet500
        {
            get
            {
                return billet500;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet500 = value;
                    this.RaisePropertyChanged("Billet500");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet500 = 0;
                    this.RaisePropertyChanged("Billet500");
                }
                this.CalculSolde();
            }
        }


        /// <summary>
        /// Count of 200 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet200
        {
            get
            {
                return billet200;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet200 = value;
                    this.RaisePropertyChanged("Billet200");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet200 = 0;
                    this.RaisePropertyChanged("Billet200");
                }
                this.CalculSolde();
            }
        }

        /// <summary>
        /// Count of 100 € notes; the setter has the same negative check, reset and recalculation.
        /// </summary>
        public int Billet100
        {
            get
            {
                return billet100;
            }
            set
            {
                try
                {
                    if (value < 0)
                        throw new Exception();

                    billet100 = value;
                    this.RaisePropertyChanged("Billet100");
                }
                catch (Exception)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Valeur incorrecte!");
                    billet100 = 0;
                    this.RaisePropertyChanged("Billet100");
                }
                this.CalculSolde();
            }
        }

         /// <summary>
         /// Returns true whatever the counts are. With every count at zero, CreatePDF still
         /// produces rows showing 0 and a total of "0 €".
         /// </summary>
         public override bool CanCreatePDF
        {
            get
            {
                return true;
            }
        }
        #endregion


        public CalculateurMonnaieViewModel()
        {
            // InitGen can run before the command and the messenger exist because it only touches
            // the counts, MsgSolde and UriTirelire. Zero never triggers the negative-value error,
            // so no message box appears during construction.
            this.InitGen();
            // Registers for logout, so a later logout clears the counts of this instance.
            this.RegisterMessenger();

            // The reset command uses the same InitGen method, so a manual reset and a logout leave
            // identical state.
            this.ViderTirelire = new RelayCommand(this.InitGen);
        }

        #region Utiles

        private void RegisterMessenger()
        {
            // Subscribes to int messages sent with the MessengerManager.LOGOUT token. The int
            // payload is passed to Logout, which does not read it.
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT,
                                    logout => this.Logout(logout));
        }

        /// <summary>
        /// Ignores its argument and clears everything through InitGen.
        /// </summary>
        private void Logout(int logout)
        {
            this.InitGen();
        }

        /// <summary>
        /// Initialisation generale
        /// </summary>
        private void InitGen()
        {
            // Assigning through the properties rather than the fields makes every reset notify the
            // view and rerun CalculSolde, fifteen times in all.
            Billet10 = 0;
            Billet100 = 0;
            Billet20 = 0;
            Billet200 = 0;
            Billet5 = 0;
            Billet50 = 0;
            Billet500 = 0;
            Piece001 = 0;
            Piece010 = 0;
            Piece1 = 0;
            Piece002 = 0;
            Piece020 = 0;
            Piece2 = 0;
            Piece005 = 0;
            Piece050 = 0;
            // Set last, after the setters' own recalculations have already produced the same text:
            // a total of 0.0 formats as "0", giving "0 €" either way.
            this.MsgSolde = "0 €";
            // Restores the default image path. This is the only place in this class that assigns
            // UriTirelire.
            this.UriTirelire = ImagesManager.IMG_PACTOLE;
        }

        /// <summary>
        /// Multiplies each count by its face value in euros and adds the products into a double.
        /// For example, 2 notes of 20, 1 coin of 2 and 1 coin of 0,50 give 40 + 2 + 0.5 = 42.5,
        /// shown as "42.5 €" or "42,5 €" depending on the current culture's decimal separator.
        /// </summary>
        private void CalculSolde()
        {
            double total = 0.0;
            total += Billet10 * 10.0;
            total += Billet100 * 100.0;
            total += Billet20 * 20.0;
            total += Billet200 * 200.0;
            total += Billet5 * 5.0;
            total += Billet50 * 50.0;
            total += Billet500 * 500.0;
            total += Piece001 * 0.01;
            total += Piece010 * 0.10;
            total += Piece1 * 1.0;
            total += Piece002 * 0.02;
            total += Piece020 * 0.20;
            total += Piece2 * 2.0;
            total += Piece005 * 0.05;
            total += Piece050 * 0.50;
            // Uses the double's default string conversion, so a whole total prints without
            // decimals; a total of 15 gives "15 €".
            this.MsgSolde = total + " €";
        }

        #endregion

        #region PDF
        /// <summary>
        /// Builds the export as one HTML string: each HtmlBuilder call takes the text so far and
        /// returns it extended. It then asks for a file name and writes the page as a PDF.
        /// </summary>
        public override void CreatePDF()
        {
            // Opens the page; EndPageHtml closes it only after the header, table, total and footer
            // have been appended.
            string body = HtmlBuilder.StartPageHtml(string.Empty);
            // Title text at font size 4, then underlined, made bold and centred by successive
            // wrapping calls.
            string header = HtmlBuilder.AddBaliseFont(lang.PdfDetailsMonnaieTitle, 4, string.Empty, string.Empty);
            header = HtmlBuilder.AddBaliseUnderlined(header);
            header = HtmlBuilder.AddBaliseBold(header);
            header = HtmlBuilder.AddBaliseCenter(header);

            // Header row with three columns for denomination, quantity and amount. Every row below
            // must keep this three-cell order to line up.
            string table = HtmlBuilder.StartTable(string.Empty);
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + HtmlBuilder.AddBaliseUnderlined(lang.PdfMoney);
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + HtmlBuilder.AddBaliseUnderlined(lang.PdfQuantity);
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);


            //Billet 500
            table = HtmlBuilder.StartNewLineTable(table);
            // Each denomination row repeats the same steps from 500 € down to 0,01 €: a label
            // cell, a count cell, then the count times the face value followed by the euro sign.
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "500 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet500;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            // For example, 3 notes give 3 * 500.0 = 1500, written as "1500 €".
            table = table + this.Billet500 * 500.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Billet 200
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "200 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet200;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Billet200 * 200.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Billet 100
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "100 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet100;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Billet100 * 100.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Billet 50
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "50 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet50;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Billet50 * 50.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Billet 20
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "20 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet20;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Billet20 * 20.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Billet 10
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "10 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet10;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Billet10 * 10.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Billet 5
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "5 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Billet5;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Billet5 * 5.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 2
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "2 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece2;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece2 * 2.0 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 1
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "1 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece1;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            // The count itself is printed as the amount because the face value is 1 €. For 3 coins
            // this gives "3 €", the same text as multiplying by 1.0.
            table = table + Piece1 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 0.5
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            // Cent labels are fixed strings with a comma, independent of the culture that formats
            // the computed amounts beside them.
            table = table + "0,50 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece050;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece050 * 0.50 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 0.2
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "0,20 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece020;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece020 * 0.20 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 0.1
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "0,10 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece010;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece010 * 0.10 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 0.05
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "0,05 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece005;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece005 * 0.05 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 0.02
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "0,02 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece002;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece002 * 0.02 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            //Piece 0.01
            table = HtmlBuilder.StartNewLineTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + "0,01 €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + Piece001;
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.StartNewCellTable(table);
            table = table + this.Piece001 * 0.01 + " €";
            table = HtmlBuilder.EndNewCellTable(table);
            table = HtmlBuilder.EndNewLineTable(table);

            // Closes the table before it is followed by a line break and centred.
            table = HtmlBuilder.EndTable(table);

            table = HtmlBuilder.AddBaliseNewLine(table);
            table = HtmlBuilder.AddBaliseCenter(table);

            // Reuses MsgSolde rather than recomputing the total; it matches the counts because
            // every setter ends by calling CalculSolde.
            string total = lang.Total + ": " + this.MsgSolde;
            total = HtmlBuilder.AddBaliseBold(total);
            total = HtmlBuilder.AddBaliseCenter(total);

            // The footer stamps the moment of export using the default DateTime text for the
            // current culture.
            string footer = HtmlBuilder.AddBaliseParagraph(lang.PdfCreatedOn + " " + DateTime.Now);

            // Page order is header, break, table, break, total, break, footer.
            string content = header;
            content = HtmlBuilder.AddBaliseNewLine(content);
            content = content + table;
            content = HtmlBuilder.AddBaliseNewLine(content);
            content = content + total;
            content = HtmlBuilder.AddBaliseNewLine(content);
            content = content + footer;

            body = body + content;
            body = HtmlBuilder.EndPageHtml(body);

            string fileName = string.Empty;
            // Suggests a default name made of "Monnaie_" and the current date and time. The text
            // the user returns is used as the file name as is.
            fileName = ViewModelLocator.ServiceMessageBox.AskInfosToUser(lang.AskFileName + " ", lang.SaveMoney, "Monnaie_" + DateTime.Now);
            // A null or empty answer writes nothing and shows the missing-file-name error instead.
            if (string.IsNullOrEmpty(fileName) == false)
            {
                // Writes into the current user's output folder from the host provider, then tells
                // the user that folder's path.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(fileName, body, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.PdfFileAvailableThere + "\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoFileName);
        }
        #endregion
    }
}
