/*
 * Renders an HTML string to PDF bytes with Pechkin's synchronized converter. It creates a fresh
 * converter per call and enables images, background printing, screen media styles, local content
 * and external links before converting.
 */
using System;
using Pechkin;
using Pechkin.Synchronized;

namespace ServicesGeneraux.Model
{ 
    
    public class PdfManager
    {

        public static void ConvertHTMLToPDF(string html, out byte[] pdf)
        {
            // Set AllowLocalStuff to true to allow IO on html in/out

            GlobalConfig globalConfig = new GlobalConfig();
            SynchronizedPechkin converter = new SynchronizedPechkin(globalConfig);


            ObjectConfig objConfig = new ObjectConfig();
            objConfig.SetLoadImages(true);
            objConfig.SetPrintBackground(true);
            objConfig.SetScreenMediaType(true);
            objConfig.SetAllowLocalContent(true);
            objConfig.SetCreateExternalLinks(true);

            pdf = converter.Convert(objConfig, html);
        }
    }
}
