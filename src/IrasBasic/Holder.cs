/*
 * Wraps a C# value as a Java object for storage in a view's Tag.
 */
using Java.Lang;

namespace IrasBasic
{
    sealed class Holder<T> : Object
    {
        private T _value;
        public Holder(T value) { _value = value; }
        public T Value { get { return _value; } }
    }
}
