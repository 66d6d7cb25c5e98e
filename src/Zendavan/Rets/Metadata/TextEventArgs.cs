/*
 * Carries one text message, set at construction and exposed read-only.
 */
namespace Zendavan.Rets.Metadata
{
	public class TextEventArgs
	{
        private string message;
        public string Message { get { return message; } }

        public TextEventArgs(string message)
        {
            this.message = message;
        }
        
    }
}
