/*
 * Abstract base for a small JSON tree. JsonValue, JsonObject and JsonArray implement
 * serialization, size, deep copy and clearing, and Parse delegates to JsonParser.
 */
using System;
using System.Text;

namespace TORLATIA.Net.JsonBase
{
    public abstract class Json
    {
        /// <summary>
        /// Type tag set by each subclass constructor to one of the three JsonType instances.
        /// </summary>
        protected JsonType type;
        protected static readonly String LINESEP = Environment.NewLine;
        
        public JsonType Type
        {
            get { return type; }
            set { type = value; }
        }
        
        protected Json() {}
        
        /// <summary>
        /// Appends value with quote, tab, CR, LF, slash and backslash escaped, so a"b becomes a\"b.
        /// A null value is written as an empty string, and other control characters are copied
        /// unchanged.
        /// </summary>
        protected void Escape(String value, StringBuilder sb)
        {
            value = String.Empty + value;
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                switch (c) {
                    case '"':
                        sb.Append("\\\"");
                        break;
                        
                    case '\t':
                        sb.Append("\\t");
                        break;
                        
                    case '\r':
                        sb.Append("\\r");
                        break;
                        
                    case '\n':
                        sb.Append("\\n");
                        break;
                        
                    case '/':
                        sb.Append("\\/");
                        break;
                        
                    case '\\':
                        sb.Append("\\\\");
                        break;
                        
                    default:
                        sb.Append(c);
                        break;
                }
            }
        }
        
        public String ToJsonString() {
            StringBuilder sb = new StringBuilder();
            ToJsonString(sb);
            return sb.ToString();
        }
        
        public override String ToString() {
            return ToJsonString();
        }
        
        public String ToJsonStringPretty()
        {
            StringBuilder sb = new StringBuilder();
            // Pretty output starts with an empty indent, and each nesting level adds two spaces.
            ToJsonStringPretty(sb, String.Empty);
            return sb.ToString();
        }
        
        public abstract StringBuilder ToJsonString(StringBuilder sb);
        
        internal abstract StringBuilder ToJsonStringPretty(StringBuilder sb, String prefix);
        
        public abstract int Size();
        
        public abstract Json Duplicate();
        
        public abstract void Clear();
        
        public static Json Parse(String instr) {
            return JsonParser.Parse(instr);
        }
    }
}
