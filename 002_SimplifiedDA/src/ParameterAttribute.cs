/*
 * Describes how one method parameter becomes an ADO.NET command parameter. LoadFromMethodParameter
 * derives direction, DbType, Size and a default name from the parameter's reflected type.
 * CreateDbParameter later uses that state to build the provider parameter for each call and fill
 * its value. The lookup table in ResolveDbType decides which parameter types are accepted at all.
 */
using System;
using System.Data;
using System.Reflection;
using System.Xml;

namespace SimplifiedDA
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public sealed class ParameterAttribute : Attribute
    {
        /// <summary>
        /// Pairs the DbType chosen for a CLR type with the parameter size used for that type.
        /// </summary>
        private class MapItem
        {
            public DbType DbType;
            public int Size;

            public MapItem(DbType dbType, int size)
            {
                DbType = dbType;
                Size = size;
            }
        }

        private byte _scale;
        private byte _precision;
        private string _name;
        private int _size;
        private ParameterDirection _direction;
        /// <summary>
        /// Replaced along with _size whenever ResolveDbType runs, so a DbType or Size set on the
        /// attribute does not survive LoadFromMethodParameter; only Name does.
        /// </summary>
        private DbType _dbType = DbType.DateTimeOffset; 

        public ParameterAttribute()
        {
        }

        internal ParameterAttribute(ParameterInfo methodParameter)
        {
            LoadFromMethodParameter(methodParameter);
        }

        internal void LoadFromMethodParameter(ParameterInfo methodParameter)
        {
            // IsOut is tested first because out parameters are also by-ref. The by-ref type (e.g.
            // Int32&) is unwrapped to its element type before mapping. Example: out int total
            // gives Output, Int32, size 4.
            if (methodParameter.IsOut || methodParameter.ParameterType.IsByRef)
            {
                if (methodParameter.IsOut)
                {
                    _direction = ParameterDirection.Output;
                }
                else
                {
                    _direction = ParameterDirection.InputOutput;
                }

                ResolveDbType(methodParameter.ParameterType.GetElementType());
            }
            else
            {
                _direction = ParameterDirection.Input;
                ResolveDbType(methodParameter.ParameterType);
            }

            // A name set on the attribute wins; otherwise the reflected name gets an @ prefix, so
            // a parameter id becomes @id.
            if (string.IsNullOrEmpty(_name)) _name = "@" + methodParameter.Name;
        }

        /// <summary>
        /// Builds a fresh parameter on the given command for one call. Output and InputOutput
        /// parameters carry explicit DbType, Size and optional precision so the provider can size
        /// the returned value. Input parameters set only name, direction and value, leaving the
        /// type to the provider. XmlNode values are sent as their OuterXml text.
        /// </summary>
        internal IDbDataParameter CreateDbParameter(IDbCommand cmd, object value)
        {
            IDbDataParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = Name;
            parameter.Direction = Direction;

            if (Direction == ParameterDirection.InputOutput || Direction == ParameterDirection.Output)
            {
                parameter.DbType = DbType;
                parameter.Size = Size;
                // Scale and precision are applied only when Precision is above zero, so Scale
                // alone has no effect.
                if (Precision > 0)
                {
                    parameter.Scale = Scale;
                    parameter.Precision = Precision;
                }

                // A pure Output parameter gets no value; only InputOutput sends the caller's value
                // in.
                if (Direction == ParameterDirection.InputOutput)
                {
                    if (value is XmlNode)
                    {
                        parameter.Value = ((XmlNode)value).OuterXml;
                    }
                    else
                    {
                        parameter.Value = value;
                    }
                }
            }
            else
            {
                if (value is XmlNode)
                {
                    parameter.Value = ((XmlNode)value).OuterXml;
                }
                else
                {
                    parameter.Value = value;
                }
            }

            return parameter;
        }

        internal ParameterDirection Direction
        {
            get
            {
                return _direction;
            }
        }

        public DbType DbType
        {
            get
            {
                return _dbType;
            }

            set
            {
                _dbType = value;
            }
        }

        public int Size
        {
            get
            {
                return _size;
            }

            set
            {
                _size = value;
            }
        }

        public byte Scale
        {
            get
            {
                return _scale;
            }

            set
            {
                _scale = value;
            }
        }

        public byte Precision
        {
            get
            {
                return _precision;
            }

            set
            {
                _precision = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Looks the type up in a table rebuilt on every call. Nullable&lt;T&gt; is unwrapped
        /// first, so int? maps like int to Int32 with size 4. char and string both map to String
        /// with size Int32.MaxValue. Any type outside the table, such as an enum, throws
        /// ParameterTypeNotSupportedException.
        /// </summary>
        private void ResolveDbType(Type type)
        {
            var map = new System.Collections.Generic.Dictionary<Type, MapItem>();
            map[typeof(XmlNode)] = new MapItem(DbType.Xml, Int32.MaxValue);
            map[typeof(float)] = new MapItem(DbType.Single, 4);
            map[typeof(long)] = new MapItem(DbType.Int64, 8);
            map[typeof(ulong)] = new MapItem(DbType.UInt64, 8);
            map[typeof(short)] = new MapItem(DbType.Int16, 2);
            map[typeof(ushort)] = new MapItem(DbType.UInt16, 2);
            map[typeof(DateTime)] = new MapItem(DbType.DateTime, 8);
            map[typeof(decimal)] = new MapItem(DbType.Decimal, 8);
            map[typeof(double)] = new MapItem(DbType.Double, 8);
            map[typeof(byte)] = new MapItem(DbType.Byte, 1);
            map[typeof(sbyte)] = new MapItem(DbType.SByte, 1);
            map[typeof(char)] = new MapItem(DbType.String, Int32.MaxValue);
            map[typeof(bool)] = new MapItem(DbType.Boolean, 1);
            map[typeof(string)] = new MapItem(DbType.String, Int32.MaxValue);
            map[typeof(int)] = new MapItem(DbType.Int32, 4);
            map[typeof(uint)] = new MapItem(DbType.UInt32, 4);
            map[typeof(byte[])] = new MapItem(DbType.Binary, Int32.MaxValue);
            map[typeof(Guid)] = new MapItem(DbType.Guid, 16);

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) type = type.GetGenericArguments()[0];

            if (map.ContainsKey(type))
            {
                var item = map[type];
                _dbType = item.DbType;
                _size = item.Size;
            }
            else
            {
                throw new ParameterTypeNotSupportedException(type);
            }
        }

    }
}
