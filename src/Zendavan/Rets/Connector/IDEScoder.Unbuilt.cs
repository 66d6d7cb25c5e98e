/*
 * Declares Encrypt and Decrypt as string-to-string operations.
 */
namespace Zendavan.Rets.Connector
{
    public interface IDEScoder
    {
        string Encrypt(string txt);
        string Decrypt(string code);
    }
}
