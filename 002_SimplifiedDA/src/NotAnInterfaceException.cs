/*
 * Exception generic over the rejected type: the parameterless constructor builds its message from
 * typeof(T).FullName, e.g. "Type 'Ns.Foo' is not an interface.", while the other constructors take
 * a caller message or serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace SimplifiedDA
{
    [Serializable]
    public class NotAnInterfaceException<T> : Exception
    {
        public NotAnInterfaceException() : base(GetMessage()) { }

        public NotAnInterfaceException(string message) : base(message) { }

        public NotAnInterfaceException(string message, Exception inner) : base(message, inner) { }

        protected NotAnInterfaceException(SerializationInfo info,
        StreamingContext context) : base(info, context) { }

        private static string GetMessage()
        {
            return string.Format("Type '{0}' is not an interface.", typeof(T).FullName);
        }

    }
}
