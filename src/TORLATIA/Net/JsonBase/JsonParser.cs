/*
 * Recursive-descent parser that turns text into the Json tree. index is a cursor into input. Parse
 * dispatches on the next non-space character to ParseObject, ParseArray or ParseValue, which call
 * Parse again for nested values. Keys and scalars may be unquoted, and every scalar, numbers, true
 * and null included, becomes a JsonValue holding its text. Parsing stops after the first complete
 * value; text after it is not examined.
 */
using System;
using System.Text;

namespace TORLATIA.Net.JsonBase
{
    internal class JsonParser
    {
        /// <summary>
        /// Whitespace skipped between tokens.
        /// </summary>
        private static readonly String JSON_SPACES = " \t\r\n";
        /// <summary>
        /// Characters that end an unquoted key or value.
        /// </summary>
        private static readonly String JSON_DELIMS = ":,[]{}";

        private String input;
        private int index;
        private int inlen;
        
        private JsonParser(String input) : this(input, 0) {}

        private JsonParser(String input,int offset) {
            this.input = input;
            this.index = offset;
            this.inlen = input.Length;
        }

        /// <summary>
        /// index may reach inlen, one past the last character. Reading input there throws
        /// IndexOutOfRangeException, which Parse turns into a JsonException.
        /// </summary>
        private void IncIndex(int size) {
            index += size;
            if (index > inlen) {
                throw new JsonException("premature end of String.");
            }
        }
        
        private void IncIndex() {
            IncIndex(1);
        }
        
        /// <summary>
        /// At the end of input the character access throws, so text that ends where a token is
        /// expected fails with a parse error.
        /// </summary>
        private void SkipSpaces() {
            while (JSON_SPACES.IndexOf(input[index]) > -1) {
                IncIndex();
            }
        }
        
        private static int HexToInt(String s,int offset,int len) {
            return Convert.ToInt32(s.Substring(offset,len),16);
        }
        
        /// <summary>
        /// Called with index on the backslash, and leaves index on the last character of the escape
        /// so the caller's IncIndex moves past it. Escapes not listed, such as backslash-quote and
        /// backslash-slash, give the character itself.
        /// </summary>
        private void ParseEscape(StringBuilder sb) {
            IncIndex();
            switch (input[index]) {
                case 't':
                    sb.Append('\t');
                    break;
                    
                case 'r':
                    sb.Append('\r');
                    break;
                    
                case 'n':
                    sb.Append('\n');
                    break;
                    
                case 'b':
                    sb.Append('\b');
                    break;
                    
                case 'f':
                    sb.Append('\f');
                    break;
                    
                case 'u':
                    // Reads the four hex digits after u, so 0041 gives 'A', then advances four so
                    // that index rests on the last digit.
                    sb.Append((char) HexToInt(input, index+1, 4));
                    IncIndex(4);
                    break;
                    
                default:
                    sb.Append(input[index]);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a quoted string and consumes its closing quote, or reads an unquoted one and stops
        /// before the delimiter so the caller sees it.
        /// </summary>
        private StringBuilder ParseString() {
            bool end = false;
            bool quoted = true;
            SkipSpaces();
            if (input[index] != '"') {
                quoted = false;
            } else {
                IncIndex();
            }
            
            StringBuilder sb = new StringBuilder();
            while (!end) {
                char c = input[index];
                if (c == '\\') {
                    ParseEscape(sb);
                } else if (quoted && c == '"') {
                    end = true;
                } else if (!quoted && JSON_DELIMS.IndexOf(c) > -1) {
                    // break skips IncIndex, so the delimiter stays at index.
                    end = true;
                    break;
                } else {
                    sb.Append(c);
                }
                IncIndex();
            }
            return sb;
        }
        
        private Json ParseValue() {
            StringBuilder sb = new StringBuilder();
            SkipSpaces();
            if (input[index] == '"') {
                StringBuilder valueStr = ParseString();
                return new JsonValue(valueStr.ToString());
            }
            
            char c;
            // Unquoted scalar: everything up to the next delimiter is kept, inner and trailing
            // spaces included, so "12 ," yields "12 ". A bare scalar with no delimiter after it,
            // such as the whole input 42, runs off the end and fails.
            while (JSON_DELIMS.IndexOf(c=input[index]) < 0) {
                if (c == '\\') {
                    ParseEscape(sb);
                } else {
                    sb.Append(c);
                }
                IncIndex();
            }
            if (input.Length > index) {
                return new JsonValue(sb.ToString());
            }
            throw new JsonException("parse error at " + index);
        }
        
        private Json ParseObject() {
            bool end = false;
            SkipSpaces();
            if (input[index] != '{') {
                throw new JsonException("parse error at " + index);
            }
            JsonObject json = new JsonObject();
            IncIndex();
            SkipSpaces();
            // An empty object {} is accepted and the entry loop is skipped.
            if (input[index] == '}') {
                IncIndex();
                end = true;
            }
            while(!end) {
                String key = ParseString().ToString();
                SkipSpaces();
                if (input[index] != ':') {
                    throw new JsonException("parse error at " + index);
                }
                IncIndex();
                SkipSpaces();
                // A repeated key keeps only its last value, since Put overwrites.
                json.Put(key, this.Parse());
                SkipSpaces();
                char c = input[index];
                if (c == ',') {
                    IncIndex();
                } else if (c=='}') {
                    IncIndex();
                    end = true;
                } else {
                    throw new JsonException("parse error at " + index);
                }
            }
            return json;
        }
        
        private Json ParseArray() {
            bool end=false;
            SkipSpaces();
            if (input[index] != '[') {
                throw new JsonException("parse error at " + index);
            }
            
            JsonArray json = new JsonArray();
            IncIndex();
            SkipSpaces();
            char c = input[index];
            // An empty array [] is accepted and the element loop is skipped.
            if (c == ']') {
                IncIndex();
                end = true;
            }

            while (!end) {
                json.Add(this.Parse());
                SkipSpaces();
                c = input[index];
                if (c == ',') {
                    IncIndex();
                } else if (c == ']') {
                    IncIndex();
                    end = true;
                } else {
                    throw new JsonException("parse error at " + index);
                }
            }
            return json;
        }
        
        private Json Parse() {
            try {
                SkipSpaces();
                switch (input[index]) {
                    case '{':
                        return ParseObject();
                    case '[':
                        return ParseArray();
                    default:
                        return ParseValue();
                }
            } catch (JsonException ex1) {
                // A JsonException from a nested call is passed on unchanged, so the message keeps
                // the innermost index.
                throw ex1;
            } catch (Exception ex) {
                throw new JsonException("parse error at " + index,ex);
            }
        }
        
        public static Json Parse(String input) {
            JsonParser p = new JsonParser(input);
            return p.Parse();
        }
    }
}
