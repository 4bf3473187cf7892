/*
 * Reads rows from a data reader into records of T, one result set at a time, and chains to later
 * result sets. When T is an interface, the static constructor emits a concrete class implementing
 * it into the shared module once per closed ResultSet type, and rows are copied into instances of
 * that class. Records lazily walks the reader, mapping columns to properties by name or through
 * the column map. Only after it runs to the end does it learn whether another result set follows,
 * which Next depends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;

namespace SimplifiedDA
{
    /// <summary>
    /// A result set from procedure or function which features generic data set and multiple result sets.
    /// </summary>
    /// <typeparam name="T">Output record type. A value type or an interface.</typeparam>
    public class ResultSet<T> : IResultSet
    {
        private IDataReader _reader;
        /// <summary>
        /// False until Records has been enumerated to the end and the reader reported another
        /// result set.
        /// </summary>
        private bool _nextExists;
        /// <summary>
        /// Static per closed generic type, so each interface T is emitted once; stays null when T
        /// is not an interface.
        /// </summary>
        private static Type _interfaceImpl;
        /// <summary>
        /// Column name to mapping attribute; its PropertyName redirects a column to a differently
        /// named property.
        /// </summary>
        private IDictionary<string, DbColumnMapAttribute> _map;

        static ResultSet()
        {
            var type = typeof(T);
            if (type.IsInterface && _interfaceImpl == null)
            {
                // The builds share DatabaseContext_Statics.ModuleBuilder, so they are serialized
                // under the common lock.
                lock (DatabaseContext_Statics.Lock)
                {
                    _interfaceImpl = BuildDataInterfaceImplementation(type);
                }
            }
        }

        internal ResultSet()
        {
        }

        IDataReader IResultSet.Reader
        {
            get
            {
                return _reader;
            }

            set
            {
                _reader = value;
            }
        }

        IEnumerable IResultSet.Enumerator
        {
            get
            {
                return Records;
            }
        }

        IDictionary<string, DbColumnMapAttribute> IResultSet.Map
        {
            get
            {
                return _map;
            }
            set
            {
                _map = value;
            }
        }

        /// <summary>
        /// Converts a sequence to a list.
        /// </summary>
        /// <returns>A list which contains the current results.</returns>
        public List<T> ToList()
        {
            // Enumerates Records to completion, which also advances the reader to its next result
            // set or disposes it.
            return new List<T>(Records);
        }

        /// <summary>
        /// Converts a sequence to an array.
        /// </summary>
        /// <returns>An array which contains the current results.</returns>
        public T[] ToArray()
        {
            return ToList().ToArray();
        }

        /// <summary>
        /// Moves to the next result set and returns the next.
        /// </summary>
        /// <typeparam name="TNext">Output record type. A value type or an interface.</typeparam>
        /// <returns>A <see cref="SimplifiedDA.ResultSet{TNext}"/> object that represents the next result set.</returns>
        public ResultSet<TNext> Next<TNext>()
        {
            // Only meaningful after the current records were fully read; before that, or when no
            // further result set exists, this returns null. The new set shares the same reader and
            // column map, so reading it continues where this one stopped.
            if (_nextExists)
            {
                var next = new ResultSet<TNext>();
                ((IResultSet)next).Reader = _reader;
                ((IResultSet)next).Map = _map;
                return next;
            }
            else return null;
        }

        /// <summary>
        /// Gets the enumerator object which provides access to the current result set.
        /// </summary>
        public IEnumerable<T> Records
        {
            get
            {
                // Because this is an iterator, nothing here runs until enumeration starts,
                // including this check.
                if (_reader == null) throw new ArgumentException("Reader is not assigned yet");

                bool isValueType = false;
                bool isPrimitiveStringType = false;
                PropertyDescriptor[] descriptors = null;
                PropertyDescriptorCollection descriptorCollection = null;

                // An empty result set skips straight to the NextResult step below.
                if (_reader.Read())
                {
                    var values = new object[_reader.FieldCount];
                    var sourceFieldType = _reader.GetFieldType(0);
                    // Scalar mode is chosen when the first column's CLR type equals T, e.g. an int
                    // column read as ResultSet<int>; then each row yields only column 0.
                    isValueType = (sourceFieldType == typeof(T));
                    isPrimitiveStringType = (typeof(T) == typeof(string));

                    if (!isValueType && !isPrimitiveStringType)
                    {
                        descriptors = new PropertyDescriptor[values.Length];

                        if (_interfaceImpl != null)
                        {
                            descriptorCollection = TypeDescriptor.GetProperties(_interfaceImpl);
                        }
                        else
                        {
                            descriptorCollection = TypeDescriptor.GetProperties(typeof(T));
                        }

                        // Each column is matched once, before the rows, to a property found
                        // case-insensitively, e.g. column user_id with a map entry naming UserId.
                        // A column with no matching property throws, so every returned column
                        // needs a property.
                        for (var i = 0; i < descriptors.Length; ++i)
                        {
                            string fieldName = _reader.GetName(i);

                            if (_map != null && _map.ContainsKey(fieldName))
                            {
                                descriptors[i] = descriptorCollection.Find(_map[fieldName].PropertyName, true);
                            }
                            else
                            {
                                descriptors[i] = descriptorCollection.Find(fieldName, true);
                            }

                            if (descriptors[i] == null) throw new ArgumentException(string.Format("Unable to find public property [{0}] in [{1}] class.", fieldName, typeof(T).FullName));
                        }
                    }

                    // do-while because the first row was already read by the Read call above.
                    do
                    {
                        _reader.GetValues(values);

                        T record = default(T);

                        if (isValueType || isPrimitiveStringType)
                        {
                            if (isPrimitiveStringType)
                            {
                                // DBNull becomes a null string.
                                record = (T)(object)(values[0] is DBNull ? null : (string)values[0]);
                            }
                            else
                            {
                                record = (T)values[0];
                            }
                        }
                        else
                        {
                            if (_interfaceImpl != null)
                            {
                                // An interface T is instantiated through the emitted class; other
                                // types need a public parameterless constructor for
                                // Activator.CreateInstance<T>.
                                record = (T)Activator.CreateInstance(_interfaceImpl);
                            }
                            else
                            {
                                record = Activator.CreateInstance<T>();
                            }

                            for (var i = 0; i < descriptors.Length; ++i)
                            {
                                // Read-only target properties throw rather than being skipped;
                                // DBNull values leave the property at its default.
                                if (descriptors[i].IsReadOnly) throw new InvalidOperationException(string.Format("Property [{0}] of the class [{1}] is read only", descriptors[i].Name, typeof(T).FullName));
                                if (descriptors[i] != null && !(values[i] is DBNull)) descriptors[i].SetValue(record, values[i]);
                            }
                        }

                        // Each record is produced only as the caller asks for it, so the reader
                        // stays positioned between rows while enumeration is paused.
                        yield return record;

                    } while (_reader.Read());
                }

                // Reached only once enumeration passes the last row; it moves the reader to the
                // next result set or, when none remains, disposes it.
                if (!_reader.NextResult())
                {
                    _reader.Dispose();
                    _nextExists = false;
                }
                else
                {
                    _nextExists = true;
                }
            }
        }

        #region Dynamically create data interface implementational class
        /// <summary>
        /// Emits a public class implementing the interface. A unique name (interface name plus a
        /// GUID with underscores) avoids clashes in the shared module. The class is marked
        /// Serializable and gets a public default constructor, and every property returned by
        /// GetProperties becomes a private field with get and set accessors.
        /// </summary>
        private static Type BuildDataInterfaceImplementation(Type type)
        {
            string uniqueName = type.Name + "_" + Guid.NewGuid().ToString().Replace("-", "_");
            TypeBuilder typeBuilder = DatabaseContext_Statics.ModuleBuilder.DefineType(uniqueName,
                                                            TypeAttributes.Public);

            typeBuilder.AddInterfaceImplementation(type);
            Type attributeType = typeof(SerializableAttribute);
            ConstructorInfo attCtor = attributeType.GetConstructor(Type.EmptyTypes);
            CustomAttributeBuilder builder = new CustomAttributeBuilder(attCtor, new object[] { });
            typeBuilder.SetCustomAttribute(builder);

            typeBuilder.DefineDefaultConstructor(MethodAttributes.Public);

            //implement data property methods
            foreach (var property in type.GetProperties())
            {
                // The backing field is named with a leading underscore, e.g. _Name for property
                // Name.
                FieldBuilder propertyBackingField = typeBuilder.DefineField("_" + property.Name,
                                                                    property.PropertyType,
                                                                    FieldAttributes.Private);

                Type[] parameterTypes = new Type[] { property.PropertyType };

                PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(property.Name,
                                                                    System.Reflection.PropertyAttributes.HasDefault, property.PropertyType, null);

                //define get accessor method
                MethodBuilder getMethodbuilder = typeBuilder.DefineMethod("get_" + property.Name,
                                               MethodAttributes.Public | MethodAttributes.HideBySig |
                                               MethodAttributes.SpecialName | MethodAttributes.Virtual,
                                               property.PropertyType,
                                               Type.EmptyTypes);

                // Accessors are declared public and virtual with the get_/set_ names, which lets
                // them implement the interface's accessor methods by name and signature.
                ILGenerator ilGenerator = getMethodbuilder.GetILGenerator();
                //push current object instance on the stack
                ilGenerator.Emit(OpCodes.Ldarg_0);
                //push property value of that object on the stack
                ilGenerator.Emit(OpCodes.Ldfld, propertyBackingField);
                //call return to fetch the value from the stack
                ilGenerator.Emit(OpCodes.Ret);

                // Both accessors are always emitted, so even get-only interface properties receive
                // a setter, which Records uses to fill rows.
                propertyBuilder.SetGetMethod(getMethodbuilder);

                //define set accessor method
                MethodBuilder setMethodbuilder = typeBuilder.DefineMethod("set_" + property.Name,
                                               MethodAttributes.Public | MethodAttributes.HideBySig |
                                               MethodAttributes.SpecialName | MethodAttributes.Virtual,
                                               typeof(void),
                                               parameterTypes);

                ilGenerator = setMethodbuilder.GetILGenerator();
                //push current object instance on the stack
                ilGenerator.Emit(OpCodes.Ldarg_0);
                //push the parameter value on the stack
                ilGenerator.Emit(OpCodes.Ldarg_1);
                //fire the put field method
                ilGenerator.Emit(OpCodes.Stfld, propertyBackingField);
                ilGenerator.Emit(OpCodes.Ret);

                propertyBuilder.SetSetMethod(setMethodbuilder);
            }

            // CreateType finalizes the class; it runs once per closed generic type through the
            // static constructor.
            return typeBuilder.CreateType();
        }
        #endregion
    }
}
