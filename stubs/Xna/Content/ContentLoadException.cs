// Stand-in of XNA 3.1: ContentLoadException, thrown by ContentManager.Load for a missing or unreadable .xnb file.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }
}
