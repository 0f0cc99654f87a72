/*
 * Evaluates a typed amount with a recursive-descent parser. CalculerExpressionBasique strips
 * spaces and calls LireSomme, which calls LireProduit for each term, which calls LireFacteur for
 * each factor, so * and / bind tighter than + and -. The three readers share the expression and
 * position fields and advance position as they consume characters, so one instance must not
 * evaluate two expressions at once.
 */
using System;
using System.Globalization;

namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Calcule un montant encodé sous forme d'expression : nombres à virgule décimale, + - * /,
    /// signe moins et parenthèses. Par exemple "10+2,555" donne 12,555 et "(3-1)*2,5" donne 5.
    /// </summary>
    public class CalculManager
    {
        #region attributs

        private static NumberFormatInfo FORMAT_VIRGULE = new NumberFormatInfo() { NumberDecimalSeparator = "," };

        private string expression;
        private int position;

        #endregion

        #region methodes

        /// <summary>
        /// FormatException pour tout ce qui n'est pas une expression complète (texte, opérateur
        /// ou parenthèse manquante, point décimal).
        /// </summary>
        public double CalculerExpressionBasique(string expression)
        {
            this.expression = expression.Replace(" ", "");
            this.position = 0;
            double resultat = this.LireSomme();
            // Leftover characters mean parsing stopped before the end. In "2)" the sum ends after
            // "2", and the ')' then raises this error.
            if (this.position < this.expression.Length)
            {
                throw new FormatException("Caractère inattendu: " + this.expression[this.position]);
            }
            return resultat;
        }

        private double LireSomme()
        {
            double resultat = this.LireProduit();
            // Loops left to right, so "10-2-3" is (10-2)-3 = 5.
            while (this.position < this.expression.Length && (this.expression[this.position] == '+' || this.expression[this.position] == '-'))
            {
                char operateur = this.expression[this.position++];
                double terme = this.LireProduit();
                resultat = operateur == '+' ? resultat + terme : resultat - terme;
            }
            return resultat;
        }

        private double LireProduit()
        {
            double resultat = this.LireFacteur();
            while (this.position < this.expression.Length && (this.expression[this.position] == '*' || this.expression[this.position] == '/'))
            {
                char operateur = this.expression[this.position++];
                double facteur = this.LireFacteur();
                // Division by zero does not throw here: double division gives infinity or NaN.
                resultat = operateur == '*' ? resultat * facteur : resultat / facteur;
            }
            return resultat;
        }

        private double LireFacteur()
        {
            // A leading minus recurses and applies to one factor only: "--2" gives 2, "-(1+2)"
            // gives -3, and "-2*3" is (-2)*3.
            if (this.position < this.expression.Length && this.expression[this.position] == '-')
            {
                this.position++;
                return -this.LireFacteur();
            }
            if (this.position < this.expression.Length && this.expression[this.position] == '(')
            {
                this.position++;
                double resultat = this.LireSomme();
                if (this.position >= this.expression.Length || this.expression[this.position] != ')')
                {
                    throw new FormatException("Parenthèse fermante manquante.");
                }
                this.position++;
                return resultat;
            }
            int debut = this.position;
            // Stops at the first character that is neither a digit nor a comma and leaves it for
            // the caller, for example the '+' in "10+2,555".
            while (this.position < this.expression.Length && (char.IsDigit(this.expression[this.position]) || this.expression[this.position] == ','))
            {
                this.position++;
            }
            // Un nombre vide ou à deux virgules lève la FormatException de double.Parse
            return double.Parse(this.expression.Substring(debut, this.position - debut), NumberStyles.AllowDecimalPoint, FORMAT_VIRGULE);
        }

        #endregion
    }
}
