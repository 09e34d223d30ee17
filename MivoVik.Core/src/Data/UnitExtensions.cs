/*
 * Extension methods that convert float temperature and pressure readings between units and give
 * each unit a display label. Converting a value to its own unit returns it unchanged. Only the two
 * directions of each pair are handled, and any other pair throws NotSupportedException.
 */
using System;

namespace MivoVik.Core.Data
{
    public static class UnitExtensions
    {
        public static float ConvertTemperatureValue(this float value, TemperatureUnit fromUnit, TemperatureUnit toUnit)
        {
            if(fromUnit == toUnit)
            {
                return value;
            }

            if(fromUnit == TemperatureUnit.Fahrenheit && toUnit == TemperatureUnit.Centigrade)
            {
                // The arithmetic is done in double and narrowed to float: 212 gives 100.
                return Convert.ToSingle((value - 32) / 1.8);
            }

            if(fromUnit == TemperatureUnit.Centigrade && toUnit == TemperatureUnit.Fahrenheit)
            {
                // 100 gives 212.
                return Convert.ToSingle((value * 1.8) + 32);
            }

            // Reached for any pair of different units not handled above.
            throw new NotSupportedException($"Conversion is not supported: {fromUnit} -> {toUnit}");
        }

        public static float ConvertPressureValue(this float value, PressureUnit fromUnit, PressureUnit toUnit)
        {
            if (fromUnit == toUnit)
            {
                return value;
            }

            if (fromUnit == PressureUnit.PoundsPerSquareInch && toUnit == PressureUnit.Bar)
            {
                // Not rounded, so 100 psi gives about 6.895 bar.
                return Convert.ToSingle(value * 0.06894757293168); // https://www.thecalculatorsite.com/conversions/pressure/psi-to-bar.php
            }

            if (fromUnit == PressureUnit.Bar && toUnit == PressureUnit.PoundsPerSquareInch)
            {
                // Rounded to whole psi with Math.Round's default ties-to-even: 7 bar gives 101.53,
                // which becomes 102. Converting back then gives about 7.033, not exactly 7.
                return Convert.ToSingle(Math.Round(value * 14.503773773022, 0)); // https://www.thecalculatorsite.com/conversions/pressure/psi-to-bar.php
            }

            throw new NotSupportedException($"Conversion is not supported: {fromUnit} -> {toUnit}");
        }

        public static string ToStandardString(this TemperatureUnit unit)
        {
            switch (unit)
            {
                case TemperatureUnit.Centigrade:
                    return "℃";

                case TemperatureUnit.Fahrenheit:
                    return "℉";

                default:
                    // Units without a symbol fall back to the enum member's name.
                    return unit.ToString();
            }
        }

        public static string ToStandardString(this PressureUnit unit)
        {
            switch (unit)
            {
                case PressureUnit.Bar:
                    return "Bar";

                case PressureUnit.PoundsPerSquareInch:
                    return "PSI";

                default:
                    return unit.ToString();
            }
        }

    }
}
