// Stand-in de la bibliothèque Pechkin (conversion HTML vers PDF), qu'aucun registre ne sert.
// Seuls les membres qu'appelle ServicesGeneraux.Model.PdfManager existent ; la conversion est
// confiée au programme wkhtmltopdf de Debian (HTML sur l'entrée standard, PDF sur la sortie).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Pechkin
{
    /// <summary>
    /// Réglages globaux du convertisseur (aucun n'est demandé par l'appelant).
    /// </summary>
    public class GlobalConfig
    {
    }

    /// <summary>
    /// Réglages d'un document : chacun devient une option de wkhtmltopdf.
    /// </summary>
    public class ObjectConfig
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>();

        public ObjectConfig SetLoadImages(bool v) { return this.Set("images", v ? "--images" : "--no-images"); }

        public ObjectConfig SetPrintBackground(bool v) { return this.Set("background", v ? "--background" : "--no-background"); }

        public ObjectConfig SetScreenMediaType(bool v) { return this.Set("media", v ? "--no-print-media-type" : "--print-media-type"); }

        public ObjectConfig SetAllowLocalContent(bool v) { return this.Set("local", v ? "--enable-local-file-access" : "--disable-local-file-access"); }

        public ObjectConfig SetCreateExternalLinks(bool v) { return this.Set("links", v ? "--enable-external-links" : "--disable-external-links"); }

        internal string Arguments
        {
            get { return string.Join(" ", this.options.Values); }
        }

        private ObjectConfig Set(string key, string option)
        {
            this.options[key] = option;
            return this;
        }
    }
}

namespace Pechkin.Synchronized
{
    /// <summary>
    /// Convertisseur : une conversion à la fois, par le programme wkhtmltopdf.
    /// </summary>
    public class SynchronizedPechkin
    {
        private static readonly object verrou = new object();

        public SynchronizedPechkin(GlobalConfig config)
        {
        }

        public byte[] Convert(ObjectConfig config, string html)
        {
            ProcessStartInfo infos = new ProcessStartInfo("wkhtmltopdf", "--quiet --encoding utf-8 " + config.Arguments + " - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QT_QPA_PLATFORM")))
            {
                infos.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
            }

            lock (verrou)
            {
                using (Process process = Process.Start(infos))
                {
                    process.ErrorDataReceived += (s, e) => { };
                    process.BeginErrorReadLine();
                    using (StreamWriter entree = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)))
                    {
                        entree.Write(html);
                    }
                    MemoryStream sortie = new MemoryStream();
                    process.StandardOutput.BaseStream.CopyTo(sortie);
                    process.WaitForExit();
                    if (process.ExitCode != 0 && sortie.Length == 0)
                    {
                        throw new InvalidOperationException("wkhtmltopdf a échoué (code " + process.ExitCode + ")");
                    }
                    return sortie.ToArray();
                }
            }
        }
    }
}
