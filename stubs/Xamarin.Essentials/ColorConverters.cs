// Stand-in for Xamarin.Essentials.ColorConverters (a reference assembly off-device): hex text to a colour.
using System;
using System.Drawing;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class ColorConverters
    {
        /// <summary>
        /// "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" (the '#' may be left out).
        /// </summary>
        public static Color FromHex(string hex)
        {
            if (hex == null)
            {
                throw new ArgumentNullException(nameof(hex));
            }

            var digits = hex.Trim().TrimStart('#');
            if (digits.Length == 3 || digits.Length == 4)
            {
                var doubled = new char[digits.Length * 2];
                for (var i = 0; i < digits.Length; i++)
                {
                    doubled[i * 2] = doubled[i * 2 + 1] = digits[i];
                }
                digits = new string(doubled);
            }
            if (digits.Length == 6)
            {
                digits = "FF" + digits;
            }
            if (digits.Length != 8 || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
            {
                throw new ArgumentException($"'{hex}' is not a hex colour.", nameof(hex));
            }
            return Color.FromArgb(unchecked((int)argb));
        }
    }
}
