using System;
using Encore.DataContainers;

namespace Encore.Utilities
{
    public static class LocalizationFormatUtilities
    {
        /// <summary>
        /// The country a database value names (its name, its number, or a two-letter code);
        /// UnitedStates for null, DBNull or one not known.
        /// </summary>
        public static Country GetDefaultCountry(object value)
        {
            string text = value == null || value is DBNull ? string.Empty : value.ToString().Trim();
            Country country;
            if (text.Length > 0 && Enum.TryParse(text, true, out country) && Enum.IsDefined(typeof(Country), country))
            {
                return country;
            }

            switch (text.ToUpperInvariant())
            {
                case "CA":
                    return Country.Canada;
                case "GB":
                case "UK":
                    return Country.UnitedKingdom;
                case "DE":
                    return Country.Germany;
                case "FR":
                    return Country.France;
                case "AU":
                    return Country.Australia;
                case "JP":
                    return Country.Japan;
                default:
                    return Country.UnitedStates;
            }
        }

        public static Country GetDefaultCountry(string value)
        {
            return GetDefaultCountry((object)value);
        }

        /// <summary>
        /// How a full name is written, last name first, in the current UI culture: "%LastName%, %FirstName%",
        /// or "%LastName% %FirstName%" where names are written without a comma (Japanese, Chinese, Korean).
        /// </summary>
        public static string GetFullNameTemplateLastFirstMiddle()
        {
            switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "ja":
                case "zh":
                case "ko":
                    return "%LastName% %FirstName%";
                default:
                    return "%LastName%, %FirstName%";
            }
        }
    }
}
