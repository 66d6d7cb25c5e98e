namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// The generic encryption/decryption interface.
    /// </summary>
    public interface IDEScoder
    {
        /// <summary>
        /// Encodes a specified text.
        /// </summary>
        /// <param name="txt">The text to encode.</param>
        /// <returns>The encoded text.</returns>
        string Encrypt(string txt);

        /// <summary>
        /// Decodes a specified string.
        /// </summary>
        /// <param name="code">The coded text.</param>
        /// <returns>The decoded text.</returns>
        string Decrypt(string code);
    }
}
