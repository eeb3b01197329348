using System.Text;
using PrineFen.Foundation.Hash;
using Xunit;

// Expected values were worked out by a separate re-statement of each definition on 32-bit signed
// integers (Python); FAQ6 of "a" there gives 0xca2e9442, the published one-at-a-time value. The
// int overloads take the top byte with a sign-extending shift, so -2 (0xFFFFFFFE) adds -1, not 255.
public class HashTests
{
    private static readonly byte[] Abc = Encoding.ASCII.GetBytes("abc");

    [Fact]
    public void Faq6()
    {
        Assert.Equal(-317513893, FAQ6.Hash(Abc));
        Assert.Equal(1740031188, FAQ6.Hash1(0, -2));
    }

    [Fact]
    public void LyHashes()
    {
        Assert.Equal(-1478417329, LyHash.Hash(Abc));
        Assert.Equal(-807221677, LyHash.Hash(0, -2));
    }

    [Fact]
    public void Rot13Hashes()
    {
        Assert.Equal(-794326, Rot13Hash.Hash(Abc));
        Assert.Equal(-2079993, Rot13Hash.Hash(0, -2));
    }
}
