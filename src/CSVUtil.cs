/*
 * Parses CSV text into a list of T by reflection. The first non-blank line names the columns, and
 * each later line fills the matching public instance fields, with each cell converted to its
 * field's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// CSV を行クラスのリストにする.
/// 1 行目は列名で, 同じ名前の public フィールドに値を入れる(名前の無い列は読み飛ばす).
/// "..." で囲んだ値と [...] の中のカンマは区切りにしない.
/// </summary>
public static class CSVUtil
{
	public static List<T> ToObject<T>(string csv) where T : new()
	{
		List<T> list = new List<T>();
		// Drops a leading byte-order mark and turns CRLF or a lone CR into LF, so every
		// line-ending style splits the same way.
		string[] lines = csv.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		FieldInfo[] fields = null;
		foreach (string line in lines) {
			if (line.Trim().Length == 0) {
				continue;
			}
			List<string> cells = SplitLine(line);
			if (fields == null) {
				// 列名の行
				fields = new FieldInfo[cells.Count];
				for (int i = 0; i < cells.Count; i++) {
					// A column name that matches no public field gives null here, so that column
					// is skipped.
					fields[i] = typeof(T).GetField(cells[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
				}
				continue;
			}
			T row = new T();
			// Short rows leave their trailing fields at default values; cells beyond the header's
			// count are dropped.
			for (int i = 0; i < cells.Count && i < fields.Length; i++) {
				if (fields[i] != null) {
					fields[i].SetValue(row, Convert(cells[i], fields[i].FieldType));
				}
			}
			list.Add(row);
		}
		return list;
	}

	static List<string> SplitLine(string line)
	{
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		int bracket = 0;
		// Example: a,"b,c",[1,2] splits into a, then b,c, then [1,2]. The quote marks are dropped
		// and the brackets are kept.
		for (int i = 0; i < line.Length; i++) {
			char c = line[i];
			if (quoted) {
				// Inside quotes, a doubled quote gives one literal quote character.
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') {
					cell.Append('"');
					i++;
				} else if (c == '"') {
					quoted = false;
				} else {
					cell.Append(c);
				}
			} else if (c == '"') {
				quoted = true;
			} else if (c == ',' && bracket == 0) {
				cells.Add(cell.ToString());
				cell.Length = 0;
			} else {
				if (c == '[') bracket++;
				if (c == ']' && bracket > 0) bracket--;
				cell.Append(c);
			}
		}
		cells.Add(cell.ToString());
		return cells;
	}

	static object Convert(string value, Type type)
	{
		if (type == typeof(string)) {
			return value;
		}
		// Only non-string values are trimmed. A blank value becomes the type's default: 0, false
		// or null.
		value = value.Trim();
		if (value.Length == 0) {
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type == typeof(int)) {
			return int.Parse(value, CultureInfo.InvariantCulture);
		}
		if (type == typeof(float)) {
			return float.Parse(value, CultureInfo.InvariantCulture);
		}
		if (type == typeof(bool)) {
			// Any other text, such as 0 or yes, gives false.
			return value == "1" || value.ToLower() == "true";
		}
		if (type.IsEnum) {
			// Enum names are matched without regard to case.
			return Enum.Parse(type, value, true);
		}
		// MasterId など文字列を受け取るコンストラクタを持つ型
		return Activator.CreateInstance(type, value);
	}
}
