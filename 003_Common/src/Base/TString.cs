/*
 * Interns strings: converting a string to TString goes through one shared dictionary under a lock,
 * so each distinct text maps to a single TString instance, and TotalSize adds up the lengths of
 * newly added texts. Equality and hashing compare the wrapped text, so two instances with the same
 * content also count as equal. Concatenation goes back through the interning conversion.
 */
using System;
using Common.Generic;

namespace Common.Base
{
    public class TString: TSuper
    {
        #region Members
        /// <summary>
        /// Only grows, and only under the m_Dico lock; converting "ab", "ab", then "xyz" leaves it
        /// at 5.
        /// </summary>
        static int m_TotalSize;
        string m_String;
        #endregion
        #region Properties
        public static int TotalSize { get { return m_TotalSize; } }
        #endregion
        /// <summary>
        /// Private, so instances come only from the implicit conversion below.
        /// </summary>
        TString(string s)
        {
            m_String = s;
        }
        #region Implicit operators
        /// <summary>
        /// Entries are never removed here, so interned instances stay reachable.
        /// </summary>
        static TDictionary<string, TString> m_Dico = new TDictionary<string,TString>();

        public static implicit operator TString(string s)
        {
            // Null yields null without touching the dictionary or TotalSize.
            if (s == null)
                return null;
            
            TString res;
            lock (m_Dico)
            {
                // Unicity of strings
                if (!m_Dico.TryGetValue(s, out res))
                {
                    m_TotalSize += s.Length;
                    res = new TString(s);
                    m_Dico[s] = res;
                }
            }
            return res;
        }
        public static implicit operator string(TString s)
        {
            // The cast to object stops this comparison from calling the overloaded ==.
            return (object)s == null ? null : s.m_String;
        }
        #endregion
        #region Comparable
        public override int GetHashCode()
        {
            return m_String.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            
            if (object.ReferenceEquals(obj, this))
                return true;

            TString other = obj as TString;
            if ((object)other == null)
                return false;

            return m_String == other.m_String;
        }
        #endregion
        #region Comparable
        public static bool operator ==(TString a, TString b)
        {
            // Also returns true when both are null.
            if (object.ReferenceEquals(a, b))
                return true;
            
            if (((object)a == null) || ((object)b == null))
                return false;

            return a.m_String == b.m_String;
        }
        public static bool operator !=(TString a, TString b)
        {
            return !(a == b);
        }
        #endregion
        #region String-like
        public static TString operator +(TString a, TString b)
        {
            string s = a.m_String + b.m_String;
            // Returning a string runs the implicit conversion, so the result is looked up or
            // interned.
            return s;
        }
        public bool Empty { get { return m_String == ""; } }
        public int Length { get { return m_String.Length; } }
        public char this[int index] { get { return m_String[index]; } }
        public string ToLower()
        {
            // Returns a plain string, which is not interned.
            return m_String.ToLower();
        }
        #endregion
    }
}
