/*
 * Derives from Converter and supplies an override of its protected Convert hook.
 */
using System;
using System.Windows;
using PDFConverter.Enums;
using PDFConverter.Helper;
using CommonLibrary;

namespace PDFConverter.Convert
{
    public class PDFToWordConver : Converter
    {
        protected override void Convert()
        {

        }
    }
}
