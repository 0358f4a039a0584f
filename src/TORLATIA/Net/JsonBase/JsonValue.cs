/*
 * A JSON scalar stored as a string. Typed constructors and setters convert numbers with the
 * invariant culture and booleans to "true" or "false", and the getters parse the text back. The
 * value therefore always serializes as a quoted string: JsonValue(5) writes "5" with quotes.
 */
using System;
using System.Text;
using System.Globalization;

namespace TORLATIA.Net.JsonBase
{
    public class JsonValue : Json
    {
        private String value;
        
        public JsonValue(String value)
        {
            this.value=value;
        }
        
        public JsonValue(int value) {
            Set(value);
        }
        
        public JsonValue(long value) {
            Set(value);
        }
        
        public JsonValue(float value) {
            Set(value);
        }
        
        public JsonValue(double value) {
            Set(value);
        }
        
        public JsonValue(bool value) {
            Set(value);
        }
        
        /// <summary>
        /// Converts the stored text to an int; nested JSON and numbers alike are held as text, so
        /// this parses on every call.
        /// </summary>
        public int GetInt() {
            return Convert.ToInt32(GetString());
        }
        
        public long GetLong () {
            return Convert.ToInt64(GetString());
        }
        
        public long GetI64() {
            return GetLong();
        }
        
        public float GetFloat() {
            return (float) Convert.ToDouble(GetString(), CultureInfo.InvariantCulture);
        }
        
        public double GetDouble() {
            return Convert.ToDouble(GetString(), CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Only the first character decides: the value is true when it is T, t, Y, y or 1. So
        /// "true", "Yes" and "10" are true, while "false", "0" and an empty string are false.
        /// </summary>
        public bool GetBool () {
            String value = GetString();
            if (value.Length == 0) {
                return false;
            }
            char c=value[0];
            return "TtYy1".IndexOf(c) > -1;
        }
        
        public void Set(int value) {
            Set(String.Empty+value);
        }
        
        public void Set(long value) {
            Set(String.Empty+value);
        }
        
        public void Set(float value) {
            Set(value.ToString(CultureInfo.InvariantCulture));
        }
        
        public void Set(double value) {
            Set(value.ToString(CultureInfo.InvariantCulture));
        }
        
        public void Set(bool value) {
            Set(value ? "true" : "false");
        }
        
        public String GetString() {
            return value;
        }
        
        public void Set(String value) {
            this.value = value;
        }
        
        public override StringBuilder ToJsonString(StringBuilder sb) {
            sb.Append('"');
            // A null value is written as "" because Escape treats null as empty.
            Escape(value,sb);
            sb.Append('"');
            return sb;
        }
        
        public override int Size() {
            // Size is the character count of the text, or 0 for null.
            return value == null ? 0 : value.Length;
        }
        
        public override Json Duplicate() {
            // JsonValue のインスタンスは immutable として扱うため。
            return new JsonValue(value);
        }
        
        public override void Clear() {
            // do nothing.
        }
                
        /// <summary>
        /// A scalar has no nested layout, so its pretty output equals the compact form.
        /// </summary>
        internal override StringBuilder ToJsonStringPretty(StringBuilder sb,String prefix) {
            return ToJsonString(sb);
        }
    }
}
