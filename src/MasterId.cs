/*
 * Parses an ID string such as "A000013D" into an uppercased leading letter, a number and an
 * optional trailing letter. Equality and hashing use only the raw string, and the leading letter
 * picks a QuestType.
 */
using System;

// マスターID
// ・「key」としてのみ使用する。
//   例) "A000013D"
public class MasterId {
    public MasterId(string idstr) {
        rawString = idstr;
        if(idstr == string.Empty) {
            return;
        }
        // The first character is taken even if it is a digit. An empty string returns above,
        // leaving every parsed part at its default.
        _type = char.ToUpper(idstr[0]);
        
        var start = 0;
        for (; start < idstr.Length; start++) {
            if (Char.IsDigit(idstr[start])) {
                break;
            }
        }
        var idNum = string.Empty;
        for (; start < idstr.Length; start++) {
            if (Char.IsDigit(idstr[start])) {
                idNum += idstr[start];
            } else {
                break;
            }
        }
        var trimmed = idNum.TrimStart('0');
        // For "A000013D" the digits "000013" trim to "13", giving 13. All-zero digits or no digits
        // give 0. int.Parse throws on digit runs too long for an int.
        id = trimmed.Length == 0 ? 0 : int.Parse(trimmed);
        
        if (start < idstr.Length) {
            option = char.ToUpper(idstr[start]);
        } else {
            option = default(char);
        }
    }
    
    // enumに繰り上げる必要はないが…
    public QuestType type_quest {
        get { 
            switch (_type) {
                case 'A':
                    return QuestType.Main;
                case 'B':
                    return QuestType.Limit;
                case 'C':
                    return QuestType.Request;
                case 'D':
                    return QuestType.Legend;
                case 'E':
                    return QuestType.Memory;
                default:
                    throw new FormatException("先頭文字が[" + _type + "]のIdは存在しません。");
            }
        }
    }
    public char _type { get; private set; }
    public int id { get; private set; }
    public char option { get; private set; }
    
    // キー用
    public string rawString { get; private set; }

    public override bool Equals (object obj)
    {
        return this.Equals(obj as MasterId);
    }
    public bool Equals(MasterId obj) {
        if (obj == null) {
            return false;
        }
        // Raw text is compared exactly, so "a13" and "A13" differ even though they parse the same.
        return this.rawString.Equals(obj.rawString);
    }
    public override int GetHashCode ()
    {
        return this.rawString.GetHashCode();
    }
}
