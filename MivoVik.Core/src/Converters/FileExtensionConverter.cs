/*
 * Shows a file's extension in upper case without its leading dot, so "manual.pdf" gives ".pdf",
 * then ".PDF", then "PDF".
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MvvmCross.Converters;

namespace MivoVik.Core.Converters
{
    public class FileExtensionConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Skip(1) drops the dot from the character sequence and string.Join rebuilds the rest.
            // A name with no extension gives an empty string.
            return string.Join("", Path.GetExtension(value).ToUpper().Skip(1));
        }
    }
}
