/*
 * A JSON object kept in a Hashtable from key to Json node. Values put through the typed overloads
 * are stored as JsonValue strings and read back through JsonValue conversions. A missing key gives
 * null, 0 or false. Because Hashtable enumeration order is unspecified, the key order in
 * serialized output need not match the order in which keys were put.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections;

namespace TORLATIA.Net.JsonBase
{
    public class JsonObject : Json
    {
        private Hashtable data;
        
        public JsonObject()
        {
            Type = JsonType.OBJECT;
            data = new Hashtable();
        }
        
        public Json Get(Object key) {
            return (Json)data[key];
        }
        
        /// <summary>
        /// Assigning through the indexer replaces any earlier value under the same key.
        /// </summary>
        public void Put(Object key, Json json) {
            data[key]=json;
        }
        
        /// <summary>
        /// A missing key gives null; a key holding an object or array fails the JsonValue cast.
        /// </summary>
        public String GetString(Object key) {
            JsonValue value = (JsonValue)Get(key);
            if (value != null) {
                return value.GetString().Trim();
            } else {
                return null;
            }
        }
        
        public int GetInt(Object key) {
            JsonValue value = (JsonValue)Get(key);
            if (value != null) {
                return value.GetInt();
            } else {
                return 0;
            }
        }
        
        public long GetLong(Object key) {
            JsonValue value = (JsonValue)Get(key);
            if (value != null) {
                return value.GetLong();
            } else {
                return 0L;
            }
        }

        public long GetI64(Object key) {
            return GetLong(key);
        }
        
        public float GetFloat(Object key) {
            JsonValue value = (JsonValue)Get(key);
            if (value != null) {
                return value.GetFloat();
            } else {
                return 0;
            }
        }
        
        public double GetDouble(Object key){
            JsonValue value = (JsonValue)Get(key);
            if (value != null) {
                return value.GetDouble();
            } else {
                return 0;
            }
        }
        
        public bool GetBoolean(Object key) {
            JsonValue value = (JsonValue) Get(key);
            if (value != null) {
                return value.GetBool();
            } else {
                return false;
            }
        }
        
        public void Put(Object key,String value) {
            Put(key,new JsonValue(value));
        }
        
        public void Put(Object key,int value) {
            Put(key,String.Empty + value);
        }
        
        public void Put(Object key,long value) {
            Put(key,String.Empty + value);
        }
        
        public void Put(Object key,float value) {
            Put(key,value.ToString(CultureInfo.InvariantCulture));
        }
        
        public void Put(Object key,double value) {
            Put(key,value.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Booleans are stored as lowercase "true" or "false", unlike JsonArray.Add(bool), which
        /// stores "True" or "False".
        /// </summary>
        public void Put(Object key,bool value) {
            Put(key,value ? "true" : "false");
        }
        
        public override StringBuilder ToJsonString(StringBuilder sb)
        {
            IDictionaryEnumerator it = data.GetEnumerator();          
            
            sb.Append('{');
            while(it.MoveNext()) {
                DictionaryEntry entry = (DictionaryEntry) it.Current;
                sb.Append('"');
                // Keys must be strings: this cast throws for any other key type, even though Put
                // accepts Object.
                Escape((String) entry.Key,sb);
                sb.Append('"');
                sb.Append(':');
                ((Json)entry.Value).ToJsonString(sb);
                sb.Append(',');
            }
            // Drops the comma after the last entry; an empty object has '{' last and becomes {}.
            if (sb[sb.Length-1] == ',') {
                sb.Remove(sb.Length-1,1);
            }
            sb.Append('}');
            return sb;
        }
        
        /// <summary>
        /// Returns the removed node, or null when the key was absent.
        /// </summary>
        public Json Remove(Object key) {
            Json value = (Json)data[key];
            data.Remove(key);
            return value;
        }
        
        public override int Size() {
            return data.Count;
        }
        
        /// <summary>
        /// Deep copy: keys are shared and values are copied recursively.
        /// </summary>
        public override Json Duplicate() {
            JsonObject body = new JsonObject();
            IDictionaryEnumerator it = data.GetEnumerator();
            while (it.MoveNext()) {
                DictionaryEntry entry = (DictionaryEntry)it.Current;
                body.Put(entry.Key, ((Json)entry.Value).Duplicate());
            }
            return body;
        }
        
        public override void Clear()
        {
            data.Clear();
        }
        
        internal override StringBuilder ToJsonStringPretty(StringBuilder sb,string prefix)
        {
            IDictionaryEnumerator it = data.GetEnumerator();
            
            // Each entry goes on its own line, indented two spaces deeper than prefix.
            String myPrefix = "  " + prefix;
            sb.Append('{');
            while(it.MoveNext()) {
                DictionaryEntry entry = (DictionaryEntry)it.Current;
                sb.Append(LINESEP);
                sb.Append(myPrefix);
                sb.Append('"');
                Escape((String)entry.Key, sb);
                sb.Append('"');
                sb.Append(':');
                ((Json)entry.Value).ToJsonStringPretty(sb, myPrefix);
                sb.Append(',');
            }
            // The closing brace moves to a new line at the parent's indent only when there was at
            // least one entry. With an empty prefix and one key a, the output is {, newline, two
            // spaces, "a":"1", newline, }.
            if (sb[sb.Length-1] == ',') {
                sb.Remove(sb.Length-1, 1);
                sb.Append(LINESEP);
                sb.Append(prefix);
            }
            sb.Append('}');
            return sb;
        }
    }
}
