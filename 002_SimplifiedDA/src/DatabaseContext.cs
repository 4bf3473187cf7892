using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Reflection.Emit;
using System.Data;
using System.Data.Common;

namespace SimplifiedDA
{
	/// <summary>
	/// One generic instantiation per interface: the proxy type, method cache and connection
	/// settings are built once per T and shared by every instance.
	/// </summary>
	public class DatabaseContext<T> : IDatabaseContext, IDisposable where T : class
	{
		#region Statics
		/// <summary>
		/// Runs once per T; a non-interface T or a missing connection name surfaces here, wrapped
		/// in a type initialization failure.
		/// </summary>
		static DatabaseContext() 
		{
			_typeBuilder = BuildType();

			var attributes = (ConnectionNameAttribute[])typeof(T).GetCustomAttributes(typeof(ConnectionNameAttribute), false);
			// Without exactly one attribute the static factory and string stay null and only the
			// constructors taking a name or a connection can be used.
			if (attributes.Length == 1)
			{
				_staticFactory = GetFactory(attributes[0].ConnectionName);
				_staticConnectionString = GetConnectionString(attributes[0].ConnectionName);
			}
		}

		/// <summary>
		/// This method generates a class using reflection emit which implements T interface.
		/// All generated methods must be provoke StoreProcedures executions.
		/// </summary>
		/// <returns>TypeBuilder of instance type wich must be used to create class instance by CreateInstance method.</returns>
		private static TypeBuilder BuildType()
		{
			//Dictionary wich contains OpCodes to load values
			var ldindOpCodes = new Dictionary<Type, OpCode>();
			ldindOpCodes[typeof(sbyte)] = OpCodes.Ldind_I1;
			ldindOpCodes[typeof(byte)] = OpCodes.Ldind_U1;
			ldindOpCodes[typeof(char)] = OpCodes.Ldind_U2;
			ldindOpCodes[typeof(short)] = OpCodes.Ldind_I2;
			ldindOpCodes[typeof(ushort)] = OpCodes.Ldind_U2;
			ldindOpCodes[typeof(int)] = OpCodes.Ldind_I4;
			ldindOpCodes[typeof(uint)] = OpCodes.Ldind_U4;
			ldindOpCodes[typeof(long)] = OpCodes.Ldind_I8;
			ldindOpCodes[typeof(ulong)] = OpCodes.Ldind_I8;
			ldindOpCodes[typeof(bool)] = OpCodes.Ldind_I1;
			ldindOpCodes[typeof(double)] = OpCodes.Ldind_R8;
			ldindOpCodes[typeof(float)] = OpCodes.Ldind_R4;

			//Dictionary wich contains OpCodes to store values
			var stindOpCodes = new Dictionary<Type, OpCode>();
			stindOpCodes[typeof(sbyte)] = OpCodes.Stind_I1;
			stindOpCodes[typeof(short)] = OpCodes.Stind_I2;
			stindOpCodes[typeof(int)] = OpCodes.Stind_I4;
			stindOpCodes[typeof(long)] = OpCodes.Stind_I8;
			stindOpCodes[typeof(ulong)] = OpCodes.Stind_I8;
			stindOpCodes[typeof(bool)] = OpCodes.Stind_I1;
			stindOpCodes[typeof(double)] = OpCodes.Stind_R8;
			stindOpCodes[typeof(float)] = OpCodes.Stind_R4;

			// Checked before the shared lock so a bad T never touches the dynamic module.
			if (!typeof(T).IsInterface)
				throw new NotAnInterfaceException<T>();

			// The dynamic assembly and module are created once and shared by all T, so their lazy
			// creation must be serialized.
			lock (DatabaseContext_Statics.Lock)
			{
				var module = DatabaseContext_Statics.ModuleBuilder;
				if (module == null)
				{
					DatabaseContext_Statics.AssemblyName = new AssemblyName("DynamicSimplifiedDA");
					DatabaseContext_Statics.AssemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(DatabaseContext_Statics.AssemblyName, AssemblyBuilderAccess.RunAndSave);
					DatabaseContext_Statics.ModuleBuilder = DatabaseContext_Statics.AssemblyBuilder.DefineDynamicModule(DatabaseContext_Statics.AssemblyName.Name, DatabaseContext_Statics.AssemblyName.Name + ".dll");
					module = DatabaseContext_Statics.ModuleBuilder;
				}

				// A fresh name per proxy avoids type name clashes inside the single shared module.
				TypeBuilder typeBldr = module.DefineType("StoredProceduresProxy_" + Guid.NewGuid().ToString().Replace("-", "_"), TypeAttributes.Public);
				typeBldr.AddInterfaceImplementation(typeof(T));

				//Field used to store DatabaseContext passed to the proxy constructor
				FieldInfo ctx = typeBldr.DefineField("_context", typeof(IDatabaseContext), FieldAttributes.Private);

				//
				// Builds proxy constructor storing incoming IDatabaseContext
				//
				ConstructorBuilder ctorBld = typeBldr.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(IDatabaseContext) });
				var il = ctorBld.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Stfld, ctx);
				il.Emit(OpCodes.Ret);

				//
				// Builds method to invoke corresponding stored procedure using StoredProceduresExecutor
				//
				foreach (var method in typeof(T).GetMethods())
				{
					//stores method metadata so reflection is avoided
					var item = new CacheItem(method);
					// Keyed by name only, so overloaded interface methods throw a duplicate key
					// error here.
					_methods.Add(method.Name, item);

					var parameters = method.GetParameters();
					var parameterTypes = new Type[parameters.Length];
					for (var i = 0; i < parameters.Length; i++)
					{
						parameterTypes[i] = parameters[i].ParameterType;
					}

					var methodBuilder = typeBldr.DefineMethod(method.Name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.NewSlot | MethodAttributes.Final, method.ReturnType, parameterTypes);
					il = methodBuilder.GetILGenerator();
					var parameterArray = il.DeclareLocal(typeof(object[]));
					var exception = il.DeclareLocal(typeof(Exception));
					LocalBuilder returnValue = null;
					if (method.ReturnType != typeof(void))
						returnValue = il.DeclareLocal(method.ReturnType);

					// Parameter counts are truncated to a byte and loaded with a short-form
					// constant, so indexes above 127 would wrap.
					var paramCount = (byte)parameterTypes.Length;
					il.Emit(OpCodes.Ldc_I4_S, paramCount);
					il.Emit(OpCodes.Newarr, typeof(object));
					il.Emit(OpCodes.Stloc, parameterArray);

					//
					// Each loaded stored procedure parameter is stored in parameterArray
					//
					for (byte index = 0; index < paramCount; index++)
					{
						// Out parameters carry no input value; their array slot stays null until
						// the executor fills it.
						if (parameters[index].IsOut)
							continue;

						bool byref = false;
						// Argument 0 is the proxy itself, so the first interface parameter is
						// argument 1.
						var argNum = (byte) (index + 1); // storing parameters start at index 1 because 0 is 'this'

						var type = parameterTypes[index];
						if (type.IsByRef)
						{
							// The type is passed as a pointer, so get the base type
							byref = true;
							type = type.GetElementType();
						}

						il.Emit(OpCodes.Ldloc, parameterArray);
						il.Emit(OpCodes.Ldc_I4_S, index);
						il.Emit(OpCodes.Ldarg_S, argNum);

						// Value types must be boxed to fit the object array; by-ref values are
						// first dereferenced with a width-specific load.
						if (type.IsValueType)
						{
							if (byref)
							{
								//Generating codes to load source value from ref point
								if (ldindOpCodes.ContainsKey(type))
									il.Emit(ldindOpCodes[type]);
								else
									il.Emit(OpCodes.Ldobj, type);
							}

							//Boxing value
							il.Emit(OpCodes.Box, type);
						}
						else
						{
							if (byref)
							{
								//Generating codes to load source value from ref point
								il.Emit(OpCodes.Ldind_Ref);
							}
						}
						il.Emit(OpCodes.Stelem_Ref);
					}

					//
					// Emiting codes to execute stored procedure
					// 
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldfld, ctx);
					il.Emit(OpCodes.Ldloc, parameterArray);
					il.Emit(OpCodes.Ldstr, method.Name);
					// The declared return type is passed as a runtime Type so the executor knows
					// what to materialize.
					il.Emit(OpCodes.Ldtoken, method.ReturnType);
					il.EmitCall(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle"), null);
					var executeMethod = typeof (StoredProceduresExecutor).GetMethod("Execute", BindingFlags.Public | BindingFlags.Static);
					il.EmitCall(OpCodes.Call, executeMethod, null);
					if (method.ReturnType == typeof(void))
					{
						// A void method still receives an object back from the executor, which
						// must be dropped to keep the stack balanced.
						il.Emit(OpCodes.Pop);
					}
					else
					{
						// Classes are cast, value types unboxed; a null result for a value type
						// return fails here.
						if (method.ReturnType.IsClass)
							il.Emit(OpCodes.Castclass, method.ReturnType);
						else
							il.Emit(OpCodes.Unbox_Any, method.ReturnType);
						il.Emit(OpCodes.Stloc, returnValue);
					}

					//
					// Casts output parameters
					//
					for (byte index = 0; index < paramCount; index++)
					{
						// Every ref and out parameter gets written back from the array after the
						// call.
						if (!parameters[index].IsOut && !parameterTypes[index].IsByRef)
							continue;

						var exceptionHandler = il.BeginExceptionBlock();

						var type = parameterTypes[index].GetElementType();
						var argNum = (byte)(index + 1); // storing parameters start at index 1 because 0 is 'this'

						il.Emit(OpCodes.Ldarg_S, argNum);
						il.Emit(OpCodes.Ldloc, parameterArray);
						il.Emit(OpCodes.Ldc_I4_S, index);
						il.Emit(OpCodes.Ldelem_Ref);

						if (type.IsValueType)
						{
							// The cast before unboxing makes a wrong boxed type raise
							// InvalidCastException, which the handler below rewraps with the
							// parameter name.
							il.Emit(OpCodes.Castclass, type);
							il.Emit(OpCodes.Unbox_Any, type);

							if(stindOpCodes.ContainsKey(type))
								il.Emit(stindOpCodes[type]);
							else
								il.Emit(OpCodes.Stobj, type);
						}
						else
						{
							il.Emit(OpCodes.Castclass, type);
							il.Emit(OpCodes.Stind_Ref);
						}

						il.BeginCatchBlock(typeof (InvalidCastException));
						il.Emit(OpCodes.Stloc, exception);
						il.Emit(OpCodes.Ldstr,
							string.Format("Unable to cast '{0}' parameter. See Inner Exception for more details.", parameters[index].Name));
						il.Emit(OpCodes.Ldloc, exception);
						il.Emit(OpCodes.Newobj, typeof (InvalidCastException).GetConstructor(new[] {typeof (string), typeof (Exception)}));
						il.Emit(OpCodes.Throw);

						// A null array slot for an out value type is swallowed, leaving the
						// caller's variable unchanged.
						il.BeginCatchBlock(typeof (NullReferenceException));
						il.EndExceptionBlock();
					}

					if (method.ReturnType != typeof(void))
						il.Emit(OpCodes.Ldloc, returnValue);

					il.Emit(OpCodes.Ret);
				}

				// Returned unbaked; CreateType is called per instance.
				return typeBldr;
			}
		}

		private static ConnectionStringSettings GetSettings(string connectionName)
		{
			var setting = ConfigurationManager.ConnectionStrings[connectionName];
			if (setting == null)
				throw new ConnectionNameNotFoundException(connectionName);

			return setting;
		}

		private static DbProviderFactory GetFactory(string connectionName)
		{
			return DbProviderFactories.GetFactory(GetSettings(connectionName).ProviderName);
		}

		private static string GetConnectionString(string connectionName)
		{
			return GetSettings(connectionName).ConnectionString;
		}
		#endregion

		private IDbConnection _conn;
		private T _instance;
		private bool _doNotDispose;
		private static readonly Dictionary<string, CacheItem> _methods = new Dictionary<string, CacheItem>();
		Dictionary<string, CacheItem> IDatabaseContext.Methods { get { return _methods; } }

		private static readonly TypeBuilder _typeBuilder;
		private static readonly DbProviderFactory _staticFactory;
		private static readonly string _staticConnectionString;

		private int _retValue;
		void IDatabaseContext.SetProcedureReturnValue(int value)
		{
			_retValue = value;
		}

		public int ProcedureReturnValue { get { return _retValue;} }

		public IDbConnection Connection { get { return _conn; } }

		private DatabaseContext(DbProviderFactory factory, string connectionString)
		{
			// Only the case where both are null is reported; a null factory with a string still
			// fails on the next line.
			if (factory == null && connectionString == null)
			{
				throw new ArgumentException(string.Format("ConnectionNameAttribute not found for '{0}' type", typeof(T).FullName));
			}

			// The connection is opened here and owned by this context until Dispose.
			_conn = factory.CreateConnection();
			_conn.ConnectionString = connectionString;
			_conn.Open();
			CreateInstance();
		}

		/// <summary>
		/// Relies on the ConnectionNameAttribute on T read by the static constructor.
		/// </summary>
		public DatabaseContext()
			:this(_staticFactory, _staticConnectionString){}

		/// <summary>
		/// Creating a new Database connection using connectionName to retrieve string connection from settings.
		/// </summary>
		/// <param name="connectionName">Connection name to retrieve string connection from settings.</param>
		public DatabaseContext(string connectionName)
			:this(GetFactory(connectionName), GetConnectionString(connectionName))
		{}

		/// <summary>
		/// Using passed opened connection, so connection will not be disposed.
		/// </summary>
		/// <param name="connection">Opened connection.</param>
		public DatabaseContext(IDbConnection connection)
		{
			_conn = connection;
			// A caller-supplied connection belongs to the caller, so Dispose leaves it open.
			_doNotDispose = true;
			CreateInstance();
		}

		/// <summary>
		/// This method creates instance of T.
		/// </summary>
		private void CreateInstance()
		{
			// Repeated CreateType calls on an already created builder return the same type.
			var type = _typeBuilder.CreateType();
			// The proxy keeps this context to reach the connection, method cache and return value.
			var args = new object[] { this };
			_instance = Activator.CreateInstance(type, args) as T;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				_instance = null;
				// Only connections this context opened are disposed.
				if (_conn != null && !_doNotDispose)
				{
					_conn.Dispose();
				}
				_conn = null;
			}
		}

		/// <summary>
		/// Returns instance of T which is generated within constructor using Reflection.Emit.
		/// All interface methods are implemented to call the corresponding StoredProcedure.
		/// </summary>
		public T Execute { get { return _instance; } }
	}
}
