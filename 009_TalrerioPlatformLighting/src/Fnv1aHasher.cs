internal sealed class Fnv1aHasher
{
    internal static uint ComputeStringHash(string s)
    {
        // FNV-1a (32-bit) over the string's UTF-16 code units
        uint hash = 0;
        if (s != null)
        {
            hash = (2166136261u);
            for (int i = 0; i < s.Length; i++)
            {
                // XOR comes before multiply, which is what makes this FNV-1a. The uint arithmetic
                // wraps modulo 2^32 unless the build enables overflow checking. A null string
                // hashes to 0, while an empty string returns the offset basis 2166136261.
                hash = (s[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}
