/*
 * An ordered JSON array kept in an ArrayList of Json nodes. Scalars added through the typed Add
 * overloads are stored as JsonValue strings. The typed getters cast the element back to JsonValue
 * and convert it, so the cast fails if that index holds a nested object or array.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections;

namespace TORLATIA.Net.JsonBase
{
    public class JsonArray : Json
    {
        private ArrayList data;
        
        public JsonArray()
        {
            Type = JsonType.ARRAY;
            data = new ArrayList();
        }
        
        public void Add(Json value)
        {
            data.Add(value);
        }
        
        public void Add(int index, Json value)
        {
            data.Insert(index, value);
        }
        
        public Json Get(int index)
        {
            return (Json)data[index];
        }
        
        /// <summary>
        /// A null element gives null; otherwise the text is returned trimmed.
        /// </summary>
        public String GetString(int index) {
            JsonValue value = (JsonValue)Get(index);
            if (value != null) {
                return value.GetString().Trim();
            } else {
                return null;
            }
        }
        
        /// <summary>
        /// A null element gives 0; otherwise JsonValue.GetInt converts the text.
        /// </summary>
        public int GetInt(int index) {
            JsonValue value = (JsonValue)Get(index);
            if (value != null) {
                return value.GetInt();
            } else {
                return 0;
            }
        }
        
        public long GetLong(int index) {
            JsonValue value = (JsonValue)Get(index);
            if (value != null) {
                return value.GetLong();
            } else {
                return 0L;
            }
        }

        public long GetI64(int index) {
            return GetLong(index);
        }
        
        public float GetFloat(int index) {
            JsonValue value = (JsonValue)Get(index);
            if (value != null) {
                return value.GetFloat();
            } else {
                return 0;
            }
        }
        
        public double GetDouble(int index) {
            JsonValue value = (JsonValue)Get(index);
            if (value != null) {
                return value.GetDouble();
            } else {
                return 0;
            }
        }
        
        public bool GetBool(int index) {
            JsonValue value = (JsonValue)Get(index);
            if (value != null) {
                return value.GetBool();
            } else {
                return false;
            }
        }
        
        public void Add(String value) {
            Add(new JsonValue(value));
        }
        
        /// <summary>
        /// Numbers are stored as text, so Add(5) later serializes as "5" in quotes.
        /// </summary>
        public void Add(int value) {
            Add(Convert.ToString(value));
        }
        
        public void Add(long value) {
            Add(Convert.ToString(value));
        }
        
        public void Add(float value) {
            Add(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        
        public void Add(double value) {
            Add(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Convert.ToString(true) gives "True"; JsonValue.GetBool still reads it as true from its
        /// first letter.
        /// </summary>
        public void Add(bool value) {
            Add(Convert.ToString(value));
        }
        
        /// <summary>
        /// Writes the elements separated by commas, as in ["1","a"]; an empty array gives [].
        /// </summary>
        public override StringBuilder ToJsonString(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < data.Count; i++) {
                Json value = (Json)data[i];
                if (i > 0) {
                    sb.Append(',');
                }
                value.ToJsonString(sb);
            }
            sb.Append(']');
            return sb;
        }
        
        public Json Remove(int index) {
            Json value = (Json)data[index];
            data.RemoveAt(index);
            return value;
        }
        
        public override int Size() {
            return data.Count;
        }
        
        /// <summary>
        /// Deep copy: each element is copied through its own Duplicate.
        /// </summary>
        public override Json Duplicate() {
            JsonArray body = new JsonArray();
            for (int i = 0; i < Size(); i++) {
                body.Add(Get(i).Duplicate());
            }
            return body;
        }

        public override void Clear()
        {
            data.Clear();
        }
        
        /// <summary>
        /// Elements get an indent two spaces deeper, but the array itself adds no line breaks. The
        /// comma after the last element is removed, and an empty array stays [].
        /// </summary>
        internal override StringBuilder ToJsonStringPretty(StringBuilder sb, String prefix) {
            String sbuf = "  " + prefix;
            
            IEnumerator it = data.GetEnumerator();
            sb.Append('[');
            while (it.MoveNext()) {
                Json oneRec = (Json)it.Current;
                oneRec.ToJsonStringPretty(sb, sbuf);
                sb.Append(',');
            }
            
            if (sb[sb.Length - 1] == ',') {
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append(']');
            return sb;
        }
    }
}
