// Stand-in for the MnemonikeyCs package, which is not served here. It holds only the members
// that CryptHelper (012) calls: a 128-bit seed and a key creation time (whole seconds, UTC) are
// written as a phrase of 17 words with a 10-bit checksum, and read back from it.
using System.Numerics;
using System.Security.Cryptography;

namespace MnemonikeyCs;

public sealed class Seed : IDisposable
{
    public const int Length = 16;
    private readonly byte[] _bytes;

    public Seed(byte[] bytes)
    {
        if (bytes.Length != Length)
            throw new ArgumentException($"A seed is {Length} bytes long", nameof(bytes));
        _bytes = (byte[])bytes.Clone();
    }

    public byte[] ToBytes() => (byte[])_bytes.Clone();

    public void Dispose() => Array.Clear(_bytes);
}

public static class Mnemonikey
{
    private const int BitsPerWord = 10;
    private const int ChecksumBits = 10;
    private const int PayloadBits = Seed.Length * 8 + 32;
    private const int WordCount = (PayloadBits + ChecksumBits) / BitsPerWord;

    // 16 consonants x 4 vowels x 16 consonants = 1024 words, one for each 10-bit value.
    private const string Consonants = "bdfgklmnprstvzhj";
    private const string Vowels = "aeio";

    public static Seed GenerateRandomSeed() => new(RandomNumberGenerator.GetBytes(Seed.Length));

    public static string EncodeMnemonic(Seed seed, DateTime creationTime)
    {
        var seconds = (uint)new DateTimeOffset(creationTime.ToUniversalTime()).ToUnixTimeSeconds();
        var payload = new byte[Seed.Length + 4];
        seed.ToBytes().CopyTo(payload, 0);
        BitConverter.GetBytes(seconds).CopyTo(payload, Seed.Length);

        var value = new BigInteger(payload, isUnsigned: true);
        value = (value << ChecksumBits) | Checksum(payload);

        var words = new string[WordCount];
        for (var i = WordCount - 1; i >= 0; i--)
        {
            words[i] = Word((int)(value & 0x3FF));
            value >>= BitsPerWord;
        }
        return string.Join(' ', words);
    }

    public static bool IsValidMnemonic(string mnemonicPhrase) => TryDecode(mnemonicPhrase, out _);

    public static (Seed Seed, DateTime CreationTime) DecodeMnemonic(string mnemonicPhrase)
    {
        if (!TryDecode(mnemonicPhrase, out var payload))
            throw new FormatException("Invalid mnemonic phrase");
        var seconds = BitConverter.ToUInt32(payload, Seed.Length);
        return (new Seed(payload[..Seed.Length]), DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime);
    }

    private static bool TryDecode(string mnemonicPhrase, out byte[] payload)
    {
        payload = [];
        var words = (mnemonicPhrase ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != WordCount)
            return false;

        var value = BigInteger.Zero;
        foreach (var word in words)
        {
            var index = Index(word.ToLowerInvariant());
            if (index < 0)
                return false;
            value = (value << BitsPerWord) | index;
        }

        var checksum = (int)(value & ((1 << ChecksumBits) - 1));
        var bytes = (value >> ChecksumBits).ToByteArray(isUnsigned: true);
        payload = new byte[Seed.Length + 4];
        bytes.CopyTo(payload, 0);
        return Checksum(payload) == checksum;
    }

    private static int Checksum(byte[] payload)
    {
        var hash = SHA256.HashData(payload);
        return ((hash[0] << 8) | hash[1]) >> (16 - ChecksumBits);
    }

    private static string Word(int index) =>
        new([Consonants[index >> 6], Vowels[(index >> 4) & 3], Consonants[index & 15]]);

    private static int Index(string word)
    {
        if (word.Length != 3)
            return -1;
        int first = Consonants.IndexOf(word[0]), vowel = Vowels.IndexOf(word[1]), last = Consonants.IndexOf(word[2]);
        return first < 0 || vowel < 0 || last < 0 ? -1 : (first << 6) | (vowel << 4) | last;
    }
}
