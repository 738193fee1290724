/*
 * Exception for a collection element of an unexpected type, with a message built from the key and
 * the expected type.
 */
using System;

namespace CloudOnce.Internal
{
    public class UnexpectedCollectionElementTypeException : Exception
    {
        public UnexpectedCollectionElementTypeException(string key, Type type) :
            base(String.Format("Unexpected type at index {0}, expected {1} ", key, type))
        {
        }
    }
}
