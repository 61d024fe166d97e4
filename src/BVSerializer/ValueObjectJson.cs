/*
 * Converts value objects to and from JSON text in two stages. Write walks an object recursively,
 * choosing each value's form by its runtime type, and appends to a single StringBuilder. Read
 * first parses the whole text into a loose tree of dictionaries, lists, strings, bools, nulls and
 * raw number text. It then converts that tree into the requested type, guided by each member's
 * declared type. Both directions pick members through the same members() list, so the set of names
 * written matches the set of names read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace BVSerializer
{
	/// <summary>
	/// One-line JSON of plain value objects: public instance fields and public read/write
	/// properties, lists, arrays and dictionaries (keys written as strings), enums as numbers.
	/// Reading builds the declared types again; members missing from the text keep their defaults.
	/// </summary>
	public static class ValueObjectJson
	{
		public static string Write(object value)
		{
			StringBuilder sb = new StringBuilder();
			writeValue(sb, value);
			return sb.ToString();
		}

		/// <summary>
		/// The parse position is passed by ref through every helper. Only whitespace may follow the
		/// first value, so "{}x" throws FormatException.
		/// </summary>
		public static object Read(string json, Type type)
		{
			int pos = 0;
			object tree = parseValue(json, ref pos);
			skipSpace(json, ref pos);
			if (pos != json.Length)
			{
				throw new FormatException("ValueObjectJson: trailing text at " + pos);
			}
			return convert(tree, type);
		}

		#region writing

		private static void writeValue(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
				return;
			}
			Type type = value.GetType();
			// Order matters here: a string is also IEnumerable and would otherwise be written as a
			// list of chars. Likewise, an IDictionary must be caught before the IEnumerable
			// branch, or it would come out as a list of entries.
			if (value is string)
			{
				writeString(sb, (string)value);
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (type.IsEnum)
			{
				sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is float)
			{
				// "R" writes enough digits for the float to parse back to the same value, and
				// invariant culture keeps '.' as the separator. NaN and infinities come out as
				// NaN, Infinity and -Infinity, which the reader's number scan accepts.
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (type.IsPrimitive || value is decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					// Keys always become JSON strings: an int key 42 is written as "42", and an
					// enum key is written as its number.
					object key = entry.Key.GetType().IsEnum ? Convert.ToInt64(entry.Key) : entry.Key;
					writeString(sb, Convert.ToString(key, CultureInfo.InvariantCulture));
					sb.Append(':');
					writeValue(sb, entry.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					writeValue(sb, item);
				}
				sb.Append(']');
			}
			else
			{
				// Any other object is written as a JSON object of its members, in members() order.
				sb.Append('{');
				bool first = true;
				foreach (MemberInfo member in members(type))
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					writeString(sb, member.Name);
					sb.Append(':');
					FieldInfo field = member as FieldInfo;
					writeValue(sb, field != null ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value, null));
				}
				sb.Append('}');
			}
		}

		private static void writeString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
				case '"':
					sb.Append("\\\"");
					break;
				case '\\':
					sb.Append("\\\\");
					break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
				}
			}
			sb.Append('"');
		}

		/// <summary>
		/// Fields come first, then properties. Readonly and [NonSerialized] fields are skipped.
		/// GetSetMethod() returns only a public setter, so a property with a private setter is left
		/// out even though CanWrite is true.
		/// </summary>
		private static List<MemberInfo> members(Type type)
		{
			List<MemberInfo> result = new List<MemberInfo>();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!field.IsInitOnly && !field.IsNotSerialized)
				{
					result.Add(field);
				}
			}
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && property.GetSetMethod() != null)
				{
					result.Add(property);
				}
			}
			return result;
		}

		#endregion

		#region parsing to a tree of Dictionary<string,object>, List<object>, string, bool, number text

		/// <summary>
		/// Keeps a number's exact text until the target type is known, so a long such as
		/// 9007199254740993 is never rounded through double.
		/// </summary>
		private sealed class NumberText
		{
			public string text;
		}

		private static object parseValue(string s, ref int pos)
		{
			skipSpace(s, ref pos);
			if (pos >= s.Length)
			{
				throw new FormatException("ValueObjectJson: unexpected end");
			}
			char c = s[pos];
			if (c == '{')
			{
				Dictionary<string, object> obj = new Dictionary<string, object>();
				pos++;
				skipSpace(s, ref pos);
				if (s[pos] == '}')
				{
					pos++;
					return obj;
				}
				while (true)
				{
					skipSpace(s, ref pos);
					string key = parseString(s, ref pos);
					skipSpace(s, ref pos);
					expect(s, ref pos, ':');
					// If a key appears twice, the indexer overwrites it, so the later value wins.
					obj[key] = parseValue(s, ref pos);
					skipSpace(s, ref pos);
					if (s[pos] == ',')
					{
						pos++;
						continue;
					}
					expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				List<object> list = new List<object>();
				pos++;
				skipSpace(s, ref pos);
				if (s[pos] == ']')
				{
					pos++;
					return list;
				}
				while (true)
				{
					list.Add(parseValue(s, ref pos));
					skipSpace(s, ref pos);
					if (s[pos] == ',')
					{
						pos++;
						continue;
					}
					expect(s, ref pos, ']');
					return list;
				}
			}
			if (c == '"')
			{
				return parseString(s, ref pos);
			}
			if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0)
			{
				pos += 4;
				return true;
			}
			if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0)
			{
				pos += 5;
				return false;
			}
			if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0)
			{
				pos += 4;
				return null;
			}
			int start = pos;
			// The scan checks no number grammar, only this character set. "-1.5e3", "NaN" and
			// "-Infinity" all pass, and a malformed run such as "1..2" fails only later, in
			// convert's Parse.
			while (pos < s.Length && "+-0123456789.eEINaInfity".IndexOf(s[pos]) >= 0)
			{
				pos++;
			}
			if (pos == start)
			{
				throw new FormatException("ValueObjectJson: unexpected '" + c + "' at " + pos);
			}
			return new NumberText { text = s.Substring(start, pos - start) };
		}

		private static string parseString(string s, ref int pos)
		{
			expect(s, ref pos, '"');
			StringBuilder sb = new StringBuilder();
			while (s[pos] != '"')
			{
				char c = s[pos++];
				if (c == '\\')
				{
					char e = s[pos++];
					switch (e)
					{
					case 'u':
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
						pos += 4;
						break;
					case 'n':
						sb.Append('\n');
						break;
					case 'r':
						sb.Append('\r');
						break;
					case 't':
						sb.Append('\t');
						break;
					default:
						sb.Append(e);
						break;
					}
				}
				else
				{
					sb.Append(c);
				}
			}
			// Steps past the closing quote.
			pos++;
			return sb.ToString();
		}

		private static void skipSpace(string s, ref int pos)
		{
			// char.IsWhiteSpace accepts more than JSON's four whitespace chars, for example a
			// no-break space.
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
			{
				pos++;
			}
		}

		private static void expect(string s, ref int pos, char c)
		{
			// Consumes the char, or throws with the position when the text has ended or holds
			// another char.
			if (pos >= s.Length || s[pos] != c)
			{
				throw new FormatException("ValueObjectJson: expected '" + c + "' at " + pos);
			}
			pos++;
		}

		#endregion

		#region converting the tree to declared types

		private static object convert(object node, Type type)
		{
			if (node == null)
			{
				// A null node becomes 0 or false for a value type, and null for a reference.
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			// A Nullable target is unwrapped, so int? reads like int; null was already handled
			// above.
			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null)
			{
				type = nullable;
			}
			if (type == typeof(object))
			{
				// With an object target, numbers become double and any other node is returned as
				// the raw tree.
				return node is NumberText ? (object)double.Parse(((NumberText)node).text, CultureInfo.InvariantCulture) : node;
			}
			if (type == typeof(string))
			{
				// A number read into a string keeps its exact text; a bool becomes "True" or
				// "False".
				return node is NumberText ? ((NumberText)node).text : Convert.ToString(node, CultureInfo.InvariantCulture);
			}
			if (type == typeof(bool))
			{
				return node is bool ? node : bool.Parse(node.ToString());
			}
			if (type.IsEnum)
			{
				// Enums were written as Int64, so long.Parse restores them. A fractional text such
				// as "1.5" throws FormatException.
				return Enum.ToObject(type, long.Parse(text(node), CultureInfo.InvariantCulture));
			}
			if (type == typeof(float))
			{
				return float.Parse(text(node), CultureInfo.InvariantCulture);
			}
			if (type == typeof(double) || type == typeof(decimal))
			{
				return Convert.ChangeType(double.Parse(text(node), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}
			if (type.IsPrimitive)
			{
				// Other primitives go through long and then ChangeType. "300" into a byte throws
				// OverflowException, and "1.5" into an int throws FormatException.
				return Convert.ChangeType(long.Parse(text(node), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				List<object> items = (List<object>)node;
				Array array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(convert(items[i], type.GetElementType()), i);
				}
				return array;
			}
			// Dictionaries and lists are built from the declared type and then filled; arrays are
			// handled above because they need their length first.
			object result = create(type);
			if (result is IDictionary)
			{
				Type[] args = type.GetGenericArguments();
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)node)
				{
					// Key text is converted to the key type through the number path, so "42"
					// becomes int 42 for a Dictionary<int, T>.
					object key = args[0] == typeof(string) ? pair.Key : convert(new NumberText { text = pair.Key }, args[0]);
					((IDictionary)result)[key] = convert(pair.Value, args[1]);
				}
				return result;
			}
			if (result is IList)
			{
				Type itemType = type.GetGenericArguments()[0];
				foreach (object item in (List<object>)node)
				{
					((IList)result).Add(convert(item, itemType));
				}
				return result;
			}
			// Reaching here, the node must be a JSON object, or the cast throws
			// InvalidCastException. Keys in the text that match no member are ignored.
			Dictionary<string, object> fields = (Dictionary<string, object>)node;
			foreach (MemberInfo member in members(type))
			{
				object fieldNode;
				if (!fields.TryGetValue(member.Name, out fieldNode))
				{
					continue;
				}
				FieldInfo field = member as FieldInfo;
				if (field != null)
				{
					field.SetValue(result, convert(fieldNode, field.FieldType));
				}
				else
				{
					PropertyInfo property = (PropertyInfo)member;
					property.SetValue(result, convert(fieldNode, property.PropertyType), null);
				}
			}
			return result;
		}

		private static string text(object node)
		{
			// A quoted "5" is also accepted wherever a number is expected.
			return node is NumberText ? ((NumberText)node).text : Convert.ToString(node, CultureInfo.InvariantCulture);
		}

		private static object create(Type type)
		{
			// When a parameterless constructor exists, even a non-public one, it runs, so field
			// initialisers such as "-1" defaults apply. Without one, GetUninitializedObject leaves
			// every field zero or null and runs no initialisers.
			if (type.IsValueType || type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		#endregion
	}
}
