/*
 * Maps each UnitType to its display label, built from localized resource strings, and to the
 * factor that turns a stored value into a displayed one. Compound labels join the resource parts
 * with "/" for per-units and a space for products. ResultTerm and other callers multiply by the
 * factor to display a value and divide by it to store one.
 */
using EnumDescriptionAttribute = ELTENOR.Library.EnumDescriptionAttribute;
using EnumUtils = ELTENOR.Library.EnumUtils;
using ELTENOR.Model.Properties;
using System;

namespace ELTENOR.Model
{  
    //
    //  A module to define Unit Type properties.
    //
    
    public static class UnitTypeExtensions
    {
        public static string UnitString(this UnitType unit, bool withBrackets = true)
        {
            string result = "";
            // Units with no case here leave the label empty, and an empty label never gets
            // brackets.
            switch (unit)
            {
                case UnitType.NoUnit: result += Resources.UNIT_NO_UNIT; break;
                case UnitType.Meter: result += Resources.UNIT_METER; break;
                // Centimeter and CentimeterSI share a label but not a scale: only CentimeterSI is
                // multiplied by 100.
                case UnitType.Centimeter: case UnitType.CentimeterSI: result += Resources.UNIT_CENTIMETER; break;
                case UnitType.Millimeter: result += Resources.UNIT_MILLIMETER; break;
                case UnitType.Inch: result += Resources.UNIT_INCH; break;
                case UnitType.MeterSquared: result += Resources.UNIT_METER + " " + Resources.UNIT_SQUARED; break;
                case UnitType.CentimeterSquared: result += Resources.UNIT_CENTIMETER + " " + Resources.UNIT_SQUARED; break;
                case UnitType.MillimeterSquared: result += Resources.UNIT_MILLIMETER + " " + Resources.UNIT_SQUARED; break;
                case UnitType.Newton: result += Resources.UNIT_NEWTON; break;
                case UnitType.Second: result += Resources.UNIT_SECONDS; break;
                case UnitType.Millisecond: result += Resources.UNIT_MILLISECONDS; break;
                case UnitType.Watt: result += Resources.UNIT_WATT; break;
                case UnitType.NewtonPerCentimeter: result += Resources.UNIT_NEWTON + "/" + Resources.UNIT_CENTIMETER; break;
                case UnitType.NewtonPerMeter: result += Resources.UNIT_NEWTON + "/" + Resources.UNIT_METER; break;
                case UnitType.NewtonPerSecond: result += Resources.UNIT_NEWTON + "/" + Resources.UNIT_SECONDS; break;
                // Labels chain left to right, giving "<newton>/<seconds>/<centimeter>".
                case UnitType.NewtonPerSecondPerCentimeter: result += Resources.UNIT_NEWTON + "/" + Resources.UNIT_SECONDS + "/" + Resources.UNIT_CENTIMETER; break;
                case UnitType.NewtonSecond: result += Resources.UNIT_NEWTON + " " + Resources.UNIT_SECONDS; break;
                case UnitType.NewtonSecondPerKilo: result += Resources.UNIT_NEWTON + " " + Resources.UNIT_SECONDS + "/" + Resources.UNIT_KILO; break;
                case UnitType.MeterPerSecond: result += Resources.UNIT_METER + "/" + Resources.UNIT_SECONDS; break;
                case UnitType.CentimeterPerSecond: result += Resources.UNIT_CENTIMETER + "/" + Resources.UNIT_SECONDS; break;
                case UnitType.MillimeterPerSecond: result += Resources.UNIT_MILLIMETER + "/" + Resources.UNIT_SECONDS; break;
                // The squared mark is a literal character appended after the seconds resource.
                case UnitType.MeterPerSecondPerSecond: result += Resources.UNIT_METER + "/" + Resources.UNIT_SECONDS + "²"; break; 
                case UnitType.NewtonPerSecondPerKilo: result += Resources.UNIT_NEWTON + "/" + Resources.UNIT_SECONDS + "/" + Resources.UNIT_KILO; break;
                case UnitType.NewtonPerKilo: result += Resources.UNIT_NEWTON + "/" + Resources.UNIT_KILO; break;
                case UnitType.Percent: result += Resources.UNIT_PERCENT; break;
                // Asymmetry uses a fixed literal rather than a resource, so it is not localized.
                case UnitType.Asymmetry: result += "% L,R"; break;
                case UnitType.Kilo: result += Resources.UNIT_KILO; break;
                case UnitType.Pound: result += Resources.UNIT_POUND; break;
                case UnitType.WattPerKilo: result += Resources.UNIT_WATT + "/" + Resources.UNIT_KILO; break;
                case UnitType.WattPerSecond: result += Resources.UNIT_WATT + "/" + Resources.UNIT_SECONDS; break;
                case UnitType.WattPerSecondPerKilo: result += Resources.UNIT_WATT + "/" + Resources.UNIT_SECONDS + "/" + Resources.UNIT_KILO; break;
                case UnitType.Joule: result += Resources.UNIT_JOULE; break;
                // RSIModified shares the MeterPerSecond label but scales by 0.01.
                case UnitType.RSIModified: result += Resources.UNIT_METER + "/" + Resources.UNIT_SECONDS; break;
                case UnitType.Boolean: result += Resources.UNIT_NO_UNIT; break;
                case UnitType.Enum: result += Resources.UNIT_NO_UNIT; break;
            }
            // The label is wrapped as "[label]" only when it is non-empty and brackets are
            // requested.
            if (!string.IsNullOrEmpty(result) & withBrackets)
            {
                result = '[' + result + ']';
            }
            return result;
        }

        public static Double UnitScaleFactor(this UnitType unit)
        {
            // The factor multiplies a stored value for display. For example, Millimeter turns 0.5
            // into 500, and Pound turns 70 into 154.3234.
            switch (unit)
            {
                case UnitType.Millisecond: return 1000.0;
                case UnitType.CentimeterSI: return 100.0;
                case UnitType.Millimeter: return 1000.0;
                case UnitType.CentimeterSquared: return 10000.0;
                case UnitType.MillimeterSquared: return 1000000.0;
                case UnitType.CentimeterPerSecond: return 100.0;
                case UnitType.MillimeterPerSecond: return 1000.0;
                case UnitType.RSIModified: return 0.01;
                case UnitType.Pound: return 2.20462;
            }
            // Every unit without a case here, including Meter and Centimeter, is shown unscaled.
            return 1.0;
        }
    }
}
