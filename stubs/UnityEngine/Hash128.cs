// Stand-in for Unity's Hash128: a 128-bit hash, written and parsed as 32 hex digits (the asset-bundle version key).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong u64_0, u64_1;

        public Hash128(ulong u64_0, ulong u64_1) { this.u64_0 = u64_0; this.u64_1 = u64_1; }

        /// <summary>Up to 32 hex digits, the first 16 the high half; missing digits count as zero ("0" is the zero hash).</summary>
        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? "").Trim();
            hex = hex.Length > 32 ? hex.Substring(0, 32) : hex.PadRight(32, '0');
            ulong.TryParse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong a);
            ulong.TryParse(hex.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong b);
            return new Hash128(a, b);
        }

        public bool Equals(Hash128 other) => u64_0 == other.u64_0 && u64_1 == other.u64_1;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => (u64_0 ^ u64_1).GetHashCode();
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
        public override string ToString() => u64_0.ToString("x16") + u64_1.ToString("x16");
    }
}
