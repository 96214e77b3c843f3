/*
 * Maps the names of an enum type to its values, ignoring letter case, and maps values back to
 * lower-cased names. The constructor is private, so each TEnum gets a single instance:
 * GetConverter builds it on first access and caches it in a static field, and every closed generic
 * type has its own copy of that field. The other members read the dictionary the constructor
 * fills.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 文字列から列挙型の値を得る
/// </summary>
public class EnumConverter<TEnum> where TEnum : struct, IComparable, IFormattable, IConvertible
{

    private EnumConverter() {

        dic = new Dictionary<string, object>( );

        string[] names = Enum.GetNames(typeof(TEnum));
        var values = Enum.GetValues(typeof(TEnum));

        for ( int i = 0 ; i < names.Length ; i++ ) {
            // Names and values are paired by index, which relies on both arrays being in the same
            // order. If two names differ only in case, such as Red and RED, both become "red" and
            // Add throws.
            dic.Add( names[i].ToLower(), values.GetValue(i) );

        }
    }

    static EnumConverter<TEnum> instance = null;

    public static EnumConverter<TEnum> GetConverter {
        get {
            if ( instance == null ) {
                instance = new EnumConverter<TEnum>();

            }
            return instance;
        }
    }

    Dictionary<string, object> dic;

    public bool Contains(string name) {
        return dic.ContainsKey(name.ToLower());
    }

    public bool Contains(int value) {
        return dic.ContainsValue((TEnum)(System.Object)value);
    }

    public TEnum this[string name] {
        get {
            name = name.ToLower(); // lowerCaseを大文字・小文字の区別を無くすことで対応する
            // A name that is not in the dictionary throws KeyNotFoundException; the two-argument
            // indexer returns a default instead.
            return (TEnum)dic[name];
        }
    }

    public TEnum this[string name, TEnum defaultValue] {
        get {
            name = name.ToLower(); // lowerCaseを大文字・小文字の区別を無くすことで対応する
            if ( !dic.ContainsKey(name) ) {
                return defaultValue;
            }
            return (TEnum)dic[name];
        }
    }

    public TEnum this[int val, TEnum defaultValue] {
        get {

            foreach ( KeyValuePair<string, object> rtn in dic ) {
                if ( (int)rtn.Value == val ) {
                    return (TEnum)rtn.Value;
                }
            }

            return defaultValue;
        }
    }


    /// <summary>
    /// 指定したenumの名前（小文字）を返す
    /// </summary>
    public string ToString(TEnum value) {
        // This is a linear scan that returns the lower-cased key, or null when no member has this
        // value.
        foreach ( KeyValuePair<string, object> rtn in dic ) {
            if ( rtn.Value.Equals(value) ) {
                return rtn.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// 名前と値の組を順に返す反復子
    /// </summary>
    public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, TEnum>> GetEnumerator() {
        // Keys come out lower-cased, as stored, and not in the enum's declared spelling.
        foreach ( KeyValuePair<string, object> rtn in dic ) {
            yield return new KeyValuePair<string, TEnum>(rtn.Key, (TEnum)rtn.Value);
        }
    }
}
