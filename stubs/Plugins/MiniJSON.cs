// Stand-in for the MiniJSON parser shipped with the SimpleFirebaseUnity plug-in: objects become
// Dictionary<string,object>, arrays List<object>, numbers long (integral) or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleFirebaseUnity.MiniJSON
{
	public static class Json
	{
		// Returns null for text that is not JSON.
		public static object Deserialize(string json)
		{
			if(json == null) return null;
			int pos = 0;
			try {
				object value = ParseValue(json, ref pos);
				SkipSpace(json, ref pos);
				return pos == json.Length ? value : null;
			} catch(FormatException) {
				return null;
			} catch(IndexOutOfRangeException) {
				return null;
			}
		}

		public static string Serialize(object value)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, value);
			return builder.ToString();
		}

		static void SkipSpace(string s, ref int pos)
		{
			while(pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
		}

		static object ParseValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			char c = s[pos];
			if(c == '{') {
				Dictionary<string, object> obj = new Dictionary<string, object>();
				pos++;
				SkipSpace(s, ref pos);
				if(s[pos] == '}') { pos++; return obj; }
				while(true) {
					SkipSpace(s, ref pos);
					if(s[pos] != '"') throw new FormatException();
					string key = ParseString(s, ref pos);
					SkipSpace(s, ref pos);
					if(s[pos++] != ':') throw new FormatException();
					obj[key] = ParseValue(s, ref pos);
					SkipSpace(s, ref pos);
					c = s[pos++];
					if(c == '}') return obj;
					if(c != ',') throw new FormatException();
				}
			}
			if(c == '[') {
				List<object> list = new List<object>();
				pos++;
				SkipSpace(s, ref pos);
				if(s[pos] == ']') { pos++; return list; }
				while(true) {
					list.Add(ParseValue(s, ref pos));
					SkipSpace(s, ref pos);
					c = s[pos++];
					if(c == ']') return list;
					if(c != ',') throw new FormatException();
				}
			}
			if(c == '"') return ParseString(s, ref pos);
			if(Word(s, ref pos, "true")) return true;
			if(Word(s, ref pos, "false")) return false;
			if(Word(s, ref pos, "null")) return null;
			int start = pos;
			while(pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) pos++;
			string number = s.Substring(start, pos - start);
			long integer;
			if(long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer)) return integer;
			double real;
			if(double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out real)) return real;
			throw new FormatException();
		}

		static bool Word(string s, ref int pos, string word)
		{
			if(string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
			pos += word.Length;
			return true;
		}

		static string ParseString(string s, ref int pos)
		{
			StringBuilder builder = new StringBuilder();
			pos++;
			while(true) {
				char c = s[pos++];
				if(c == '"') return builder.ToString();
				if(c != '\\') { builder.Append(c); continue; }
				c = s[pos++];
				switch(c) {
				case 'b': builder.Append('\b'); break;
				case 'f': builder.Append('\f'); break;
				case 'n': builder.Append('\n'); break;
				case 'r': builder.Append('\r'); break;
				case 't': builder.Append('\t'); break;
				case 'u':
					builder.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
					pos += 4;
					break;
				default: builder.Append(c); break;
				}
			}
		}

		static void Write(StringBuilder builder, object value)
		{
			if(value == null) {
				builder.Append("null");
			} else if(value is string) {
				WriteString(builder, value.ToString());
			} else if(value is bool) {
				builder.Append((bool)value ? "true" : "false");
			} else if(value is IDictionary) {
				IDictionary dict = (IDictionary)value;
				builder.Append('{');
				bool first = true;
				foreach(DictionaryEntry entry in dict) {
					if(!first) builder.Append(',');
					first = false;
					WriteString(builder, entry.Key.ToString());
					builder.Append(':');
					Write(builder, entry.Value);
				}
				builder.Append('}');
			} else if(value is IConvertible && value.GetType().IsPrimitive) {
				builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			} else {
				// Lists reach this branch and become their type name as a string; MiniJSON writes
				// them as JSON arrays.
				WriteString(builder, value.ToString());
			}
		}

		static void WriteString(StringBuilder builder, string s)
		{
			builder.Append('"');
			foreach(char c in s) {
				switch(c) {
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if(c < ' ' || c > '~') builder.Append("\\u").Append(((int)c).ToString("x4"));
					else builder.Append(c);
					break;
				}
			}
			builder.Append('"');
		}
	}
}
