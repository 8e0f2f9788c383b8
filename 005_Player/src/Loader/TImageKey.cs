/*
 * Holds two Int32 values as an immutable key that compares by value. Equals, both operators and
 * GetHashCode all use the same two fields, so equal keys always produce equal hashes and the key
 * can be used in hash-based collections.
 */
using System;

namespace Player.Loader
{
    /// <summary>
    /// イメージキー
    /// </summary>
    public struct TImageKey : IEquatable<TImageKey>
    {
        /// <summary>
        /// ID+Version情報
        /// </summary>
        public readonly Int32 IdVer;

        /// <summary>
        /// ファイルピクセル数＋ファイルサイズ情報
        /// </summary>
        public readonly Int32 LimitPixel;

        /// <summary>
        /// 構築子
        /// </summary>
        public TImageKey(Int32 idVer, Int32 limitPixel)
        {
            this.IdVer = idVer;
            this.LimitPixel = limitPixel;
        }

        /// <summary>
        /// key呼び比較
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null or any other type fails the is test and returns false here, so the unboxing
            // cast below never throws.
            if (!(obj is TImageKey))
            {
                return false;
            }

            return (this.Equals((TImageKey)obj));
        }

        /// <summary>
        /// key値比較
        /// </summary>
        public bool Equals(TImageKey imageKey)
        {
            return (imageKey.IdVer == this.IdVer && imageKey.LimitPixel == this.LimitPixel);
        }

        /// <summary>
        /// ==オーバーライド
        /// </summary>
        public static bool operator ==(TImageKey a, TImageKey b)
        {
            return (a.IdVer == b.IdVer && a.LimitPixel == b.LimitPixel);
        }

        /// <summary>
        /// !=オーバーライド
        /// </summary>
        public static bool operator !=(TImageKey a, TImageKey b)
        {
            // This is the exact negation of ==, so the two operators never agree on the same pair.
            return (a.IdVer != b.IdVer || a.LimitPixel != b.LimitPixel);
        }

        /// <summary>
        /// ハッシュ作成オーバーライド
        /// </summary>
        public override int GetHashCode()
        {
            // Int32 hashes are the values themselves, so the hash is IdVer XOR LimitPixel. For
            // example, (3, 5) gives 3 ^ 5 = 6.
            return (this.IdVer.GetHashCode() ^ this.LimitPixel.GetHashCode());
        }
    }
}
