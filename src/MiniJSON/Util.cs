/*
 * Reads typed values out of a string-keyed dictionary of parsed JSON objects, with one static
 * helper per target type. Each helper looks up the key, converts the stored object and writes it
 * through the ref parameter. When the key is absent it returns false and leaves the caller's value
 * untouched, so callers can preset defaults before calling.
 */
namespace MiniJSON
{

using System.Collections.Generic;

using UnityEngine;

public class Util
{
    public Util() {}

    //--------------------------------------
    // Parser
    //--------------------------------------

    public static bool ParseString(Dictionary<string, object> dict, string name, ref string value) {
        object o;
        if (!dict.TryGetValue(name, out o)) { return false; }

        // Any stored object is accepted here; numbers and bools become their ToString text.
        value = o.ToString();
        return true;
    }

    public static bool ParseBool(Dictionary<string, object> dict, string name, ref bool value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        // The unboxing cast only succeeds for a stored bool; any other stored type throws
        // InvalidCastException instead of returning false.
        value = (bool) o;
        return true;
    }

    public static bool ParseInt(Dictionary<string, object> dict, string name, ref int value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        // Convert.ChangeType accepts any IConvertible value, so a stored double is rounded to the
        // nearest even integer: 2.5 gives 2 and 3.5 gives 4.
        value = (int) System.Convert.ChangeType(o, typeof(int));
        return true;
    }

    public static bool ParseFloat(Dictionary<string, object> dict, string name, ref float value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        value = (float) System.Convert.ChangeType(o, typeof(float));
        return true;
    }

    public static bool ParseDouble(Dictionary<string, object> dict, string name, ref double value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        value = (double) System.Convert.ChangeType(o, typeof(double));
        return true;
    }

    public static bool ParseEnum<T>(Dictionary<string, object> dict, string name, ref T value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }
        // Enum.IsDefined matches the stored text against member names case-sensitively, so an
        // unknown name returns false without touching value.
        if (!System.Enum.IsDefined(typeof(T), o as string))    { return false; }

        value = (T) System.Enum.Parse(typeof(T), o as string);
        return true;
    }

    public static bool ParseVector3(Dictionary<string, object> dict, string name, ref Vector3 value) {
        object o;
        if (!dict.TryGetValue(name, out o)) { return false; }

        value = NorneFen.Util.Generic.ParseVector3(o as string);
        return true;
    }

    public static bool ParseDateTime(Dictionary<string, object> dict, string name, ref System.DateTime value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        value = System.DateTime.Parse(o as string);
        return true;
    }

    public static bool ParseDict(Dictionary<string, object> dict, string name, ref Dictionary<string, object> value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        // The key counts as found even when the stored object is not a dictionary: value is then
        // set to null and true is still returned, and ParseList does the same.
        value = o as Dictionary<string, object>;
        return true;
    }

    public static bool ParseList(Dictionary<string, object> dict, string name, ref List<object> value) {
        object o;
        if (!dict.TryGetValue(name, out o))    { return false; }

        value = o as List<object>;
        return true;
    }
}

}
