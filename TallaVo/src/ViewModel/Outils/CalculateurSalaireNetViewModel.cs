using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ITallaVo.Interfaces;

namespace TallaVo.ViewModel.Outils
{
    /// <summary>
    /// ViewModel de la sfenetre Vue.CalculateurSalaireNetView
    /// </summary>
    public class CalculateurSalaireNetViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Holds the sector contribution rate between CalculCotisationsSociales and
        /// CalculBrutImposable. It is rewritten on each calculation.
        /// </summary>
        private double pcCotisSoc;

        /// <summary>
        /// Constructeur
        /// </summary>
        public CalculateurSalaireNetViewModel()
        {
            CalculSalaireNet = new RelayCommand(CalculerSalaireNet);
            IsIsole = false;
            IsMarie = false;
            IsPrive = false;
            IsPublique = false;

            pcCotisSoc = 0.0;
            CotisationSociales = string.Empty;
            CotisationSpeSecuSociales = string.Empty;
            PrecomptePro = string.Empty;
            RevenuBrutImposable = string.Empty;
            // Starts at "0" so the setter's parse succeeds and the TextBox shows a number.
            SalaireBrut = "0";
            SalaireNet = string.Empty;
        }

        /// <summary>
        /// Désactive le bouton d'impression
        /// </summary>
        public override bool CanCreatePDF
        {
            get { return false; }
        }

        private bool isIsole;
        private bool isMarie;
        private bool isPublique;
        private bool isPrive;
        private string salaireBrut;
        private string cotisationSociales;
        private string revenuBrutImposable;
        private string precomptePro;
        private string cotisationSpeSecuSociales;
        private string salaireNet;

        /// <summary>
        /// Propriété mise en correspondance avec le RadioButton "Privé"
        /// </summary>
        public bool IsPrive
        {
            get { return isPrive; }
            set
            {
                isPrive = value;
                RaisePropertyChanged("IsPrive");
            }
        }


        /// <summary>
        /// Propriété mise en correspondance avec le RadioButton "Publique"
        /// </summary>
        public bool IsPublique
        {
            get { return isPublique; }
            set
            {
                isPublique = value;
                RaisePropertyChanged("IsPublique");
            }
        }

        /// <summary>
        /// Propriété mise en correspondance avec le RadioButton "Isolé"
        /// </summary>
        public bool IsIsole
        {
            get { return isIsole; }
            set
            {
                isIsole = value;
                RaisePropertyChanged("IsIsole");
            }
        }

        /// <summary>
        /// Propiété mise en correspondance avec le RadioButton "Marié"
        /// </summary>
        public bool IsMarie
        {
            get { return isMarie; }
            set
            {
                isMarie = value;
                RaisePropertyChanged("IsMarie");
            }
        }
        /// <summary>
        /// Propriété en correspondance avec le TextBox "Salaire Brut"
        /// </summary>
        public string SalaireBrut
        {
            get { return salaireBrut; }

            set
            {
                try
                {
                    salaireBrut = value;
                    // A dot is replaced by the culture's decimal separator before parsing so that
                    // either separator typed by the user is read the same way.
                    if (salaireBrut.Contains('.'))
                        salaireBrut = salaireBrut.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);

                    // A value that is not a number, including an empty string, throws
                    // FormatException here. The catch then leaves the field holding the raw text,
                    // and PropertyChanged is not raised.
                    if (double.Parse(salaireBrut) < 0)
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError("Le montant doit être positif!");
                        // A negative amount is reset to "0" rather than rejected, so the bound
                        // TextBox shows 0 after the error message.
                        salaireBrut = "0";
                    }

                    RaisePropertyChanged("SalaireBrut");
                }
                catch (FormatException ex)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                }
            }
        }

        /// <summary>
        /// Propriété en correspondance avec le TextBlock "Cotisations Sociales"
        /// </summary>
        public string CotisationSociales
        {
            get { return cotisationSociales; }

            set
            {
                cotisationSociales = value;
                RaisePropertyChanged("CotisationSociales");
            }
        }

        /// <summary>
        /// Propriété en correspondance avec le TextBlock "Revenu Brut Imposable"
        /// </summary>
        public string RevenuBrutImposable
        {
            get { return revenuBrutImposable; }

            set
            {
                revenuBrutImposable = value;
                RaisePropertyChanged("RevenuBrutImposable");
            }
        }

        /// <summary>
        /// Propriété en correspondance avec le TextBlock "Précompte professionel"
        /// </summary>
        public string PrecomptePro
        {
            get { return precomptePro; }

            set
            {
                precomptePro = value;
                RaisePropertyChanged("PrecomptePro");
            }
        }

        /// <summary>
        /// Propriété en correspondance avec le TextBlock "Cotisation spéciale pour sécurité sociale"
        /// </summary>
        public string CotisationSpeSecuSociales
        {
            get { return cotisationSpeSecuSociales; }

            set
            {
                cotisationSpeSecuSociales = value;
                RaisePropertyChanged("CotisationSpeSecuSociales");
            }
        }

        /// <summary>
        /// Propriété en correspondance avec le TextBlock "Salaire net"
        /// </summary>
        public string SalaireNet
        {
            get { return salaireNet; }

            set
            {
                salaireNet = value;
                RaisePropertyChanged("SalaireNet");
            }
        }

        private System.Windows.Input.ICommand calculSalaireNet;

        /// <summary>
        /// Propriété en correspondance avec le Bouton "Calculer"
        /// </summary>
        public System.Windows.Input.ICommand CalculSalaireNet
        {
            get { return calculSalaireNet; }
            set { calculSalaireNet = value; }
        }

        /// <summary>
        /// Calculer le salaire net
        /// </summary>
        private void CalculerSalaireNet()
        {
            double brut;
            // The setter has already turned '.' into the culture's decimal separator. If parsing
            // fails, brut is left at 0 and the guard below shows the error.
            Double.TryParse(this.SalaireBrut, out brut);

            // Calculation needs a positive gross, one marital status and one sector. Otherwise no
            // result property is updated and earlier results stay on screen.
            if (brut <= 0 || !(IsIsole || IsMarie) || !(IsPublique || IsPrive))
            {
                 ViewModelLocator.ServiceMessageBox.ShowError("Veuillez remplir un salaire > 0,00 € et cocher les paramètres qui vous correspondent.");
            }
            else
            {
                // Must run before CalculBrutImposable: it sets pcCotisSoc, which the taxable gross
                // reads. Swapping the two would use the rate from the previous click, or 0.0 on
                // the first click.
                CalculCotisationsSociales(brut);
                double brutImposable = CalculBrutImposable(brut);
                double precompte = CalculPrecomptePro(brutImposable);
                double cotSecuSoc = CalculCotisationSpecialeSecuSoc(brut);

                // Net is the taxable gross minus withholding and the special contribution. The
                // social contributions are already taken out through brutImposable, so they are
                // not subtracted again here.
                SalaireNet = Math.Round(brutImposable - precompte - cotSecuSoc, 2) + " €";
            }
        }

        /// <summary>
        /// Calcule la cotisation spéciale de sécurité sociale
        /// </summary>
        /// <param name="brut">Le salaire brut</param>
        private double CalculCotisationSpecialeSecuSoc(double brut)
        {
            double cotisation = 0;

            // Single earners have no minimum. Below 1945.38 they pay nothing; between 1945.38 and
            // 2190.19 they pay 7.6% of the excess; then 18.60 plus 1.1% of the excess over
            // 2190.19; and a flat 60.94 from 6038.82.
            if (IsIsole)
            {
                if (brut > 1945.38)
                {
                    if (brut < 2190.19)
                    {
                        cotisation = 0.076 * (brut - 1945.38);
                    }
                    else
                    {
                        if (brut < 6038.82)
                        {
                            cotisation = 18.60 + (0.011 * (brut - 2190.19));
                        }
                        else
                        {
                            cotisation = 60.94;
                        }
                    }
                }
            }
            else
            {
                if (brut > 1945.38)
                {
                    if (brut < 2190.19)
                    {
                        cotisation = 0.076 * (brut - 1945.38);
                        // Married earners have a floor of 9.30 in the first band. For example,
                        // 2000 gives 0.076 * 54.62 = 4.15, which is raised to 9.30.
                        if (cotisation < 9.30)
                        {
                            cotisation = 9.30;
                        }
                    }
                    else
                    {
                        if (brut < 6038.82)
                        {
                            cotisation = 18.60 + (0.011 * (brut - 2190.19));
                            // The married ceiling is 51.64. For example, 5000 gives 18.60 + 0.011
                            // * 2809.81 = 49.51, below the cap. The cap is reached near 5193.
                            if (cotisation > 51.64)
                            {
                                cotisation = 51.64;
                            }
                        }
                        else
                        {
                            cotisation = 51.64;
                        }
                    }
                }
                else
                {
                    // Married earners from 1095.1 up to 1945.38 pay the flat minimum of 9.3. Below
                    // 1095.1 they pay nothing.
                    if (brut >= 1095.1)
                    {
                        cotisation = 9.3;
                    }
                }
            }
            CotisationSpeSecuSociales = Math.Round(cotisation, 2) + " €";
            return cotisation;
        }

        /// <summary>
        /// Calcule le précompte professionel
        /// </summary>
        /// <param name="brutImposable">Le brut imposable</param>
        private double CalculPrecomptePro(double brutImposable)
        {
            double precompte = 0;

            // The withholding scale starts at 330 even for small amounts. At or below 1110 it
            // stays 330; the cap at the end keeps it within the taxable income.
            if (brutImposable <= 1110)
            {
                precompte = 330;
            }
            else
            {
                if (brutImposable > 1110 && brutImposable <= 4775)
                {
                    // 23% of the excess over 1110. At 4775 this gives 330 + 3665 * 0.23 = 1172.95,
                    // which is the base of the next band, so the scale has no jump.
                    precompte = 330 + ((brutImposable - 1110) * 0.23);
                }
                else
                {
                    if (brutImposable > 4775 && brutImposable <= 7025)
                    {
                        // 14.5% above 4775. At 7025 this gives 1172.95 + 2250 * 0.145 = 1499.20,
                        // which equals the flat amount used above 7025.
                        precompte = 1172.95 + ((brutImposable - 4775) * 0.145);
                    }
                    else
                    {
                        precompte = 1499.20;
                    }
                }
            }

            // The single-earner reduction of 24 is applied after the band is chosen, so it lowers
            // every band by the same amount.
            if (IsIsole)
            {
                precompte -= 24;
            }
            //le précompte ne dépasse jamais le brut imposable
            if (precompte > brutImposable)
            {
                precompte = brutImposable;
            }
            PrecomptePro = Math.Round(precompte, 2) + " €";
            return precompte;
        }

        /// <summary>
        /// Calcule le brut imposable
        /// </summary>
        /// <param name="brut">Le salaire brut</param>
        /// <returns>Le brut imposable</returns>
        private double CalculBrutImposable(double brut)
        {
            // Gross minus the contribution rate set by CalculCotisationsSociales. For example,
            // 2000 in the private sector gives 2000 - 261.40 = 1738.60.
            double revenu = brut - (brut * pcCotisSoc);
            RevenuBrutImposable = Math.Round(revenu, 2) + " €";
            return revenu;
        }

        /// <summary>
        /// Calcule les cotisations sociales
        /// </summary>
        /// <param name="brut">Le salaire brut</param>
        private void CalculCotisationsSociales(double brut)
        {
            if (IsPrive)
            {
                // Private sector rate 13.07%; all other cases use 11.05%. The guard in
                // CalculerSalaireNet ensures one of the two sectors is selected.
                pcCotisSoc = 0.1307;
            }
            else
            {
                pcCotisSoc = 0.1105;
            }

            // On affiche les cotisations
            CotisationSociales = Math.Round(brut * pcCotisSoc, 2) + " €";
        }

        /// <summary>
        /// Pas de génération de PDF pour ce calculateur
        /// </summary>
        public override void CreatePDF() { }
    }
}
