/*
 * Checks DEScoder both ways. A default coder turns a password into a different text without the
 * "!A" mark and decrypts it back. A coder built with AvailableDesCoders.Aes writes the "!A" form,
 * and the default coder decrypts that form too. Empty input gives empty output in both directions,
 * and a code decrypted under another key does not give back the password.
 */
using Zendavan.Rets.Connector;
using Xunit;

namespace RetsConnector.Tests
{
    public class DEScoderTests
    {
        const string Key = "k3y-for-tests-0123456789", IV = "iv-12345";

        [Fact]
        public void DesAndAesFormsBothDecryptToThePassword()
        {
            var des = new DEScoder(Key, IV);
            string desCode = des.Encrypt("s3cret password");
            Assert.False(desCode.StartsWith("!A"));
            Assert.NotEqual("s3cret password", desCode);
            Assert.Equal("s3cret password", des.Decrypt(desCode));

            string aesCode = new DEScoder(Key, IV, AvailableDesCoders.Aes).Encrypt("s3cret password");
            Assert.StartsWith("!A", aesCode);
            // whichever coder is suggested, Decrypt reads the "!A" form as AES
            Assert.Equal("s3cret password", des.Decrypt(aesCode));
        }

        [Fact]
        public void EmptyGivesEmptyAndAWrongKeyDoesNotRevealThePassword()
        {
            var des = new DEScoder(Key, IV);
            Assert.Equal("", des.Encrypt(null));
            Assert.Equal("", des.Decrypt(""));
            string code = des.Encrypt("s3cret");
            Assert.NotEqual("s3cret", new DEScoder("another-key-entirely-000", IV).Decrypt(code));
        }
    }
}
