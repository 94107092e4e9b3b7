/*
 * Checks that EncryptModel.Decrypt returns the text given to Encrypt, and that two texts differing
 * in one digit encrypt to different strings.
 */
using DalneLio.Magnetism;
using Xunit;

namespace Magnetism.Tests
{
    public class EncryptModelTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack_AndTextsDiffer()
        {
            string a = EncryptModel.Encrypt("diamonds=120");
            string b = EncryptModel.Encrypt("diamonds=121");
            Assert.Equal("diamonds=120", EncryptModel.Decrypt(a));
            Assert.NotEqual(a, b);
        }
    }
}
