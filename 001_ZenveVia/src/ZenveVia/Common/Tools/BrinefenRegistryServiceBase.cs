/*
 * Stores settings as string values under a registry root, which is HKLM unless a root is passed
 * in. Every access is wrapped in Result values, so errors are logged and returned as failures
 * rather than thrown. The constructor fixes two paths. The shared ZenveVia key holds the computer
 * uuid and the migration flag. The product key holds product values, the UUID, JSON properties and
 * persisted web calls. The protected static helpers do most of the registry reads, writes and
 * deletes, and the typed accessors, property objects and web-call methods build on them.
 */
using CSharpFunctionalExtensions;
using Microsoft.Win32;
using Newtonsoft.Json;
using ZenveVia.Common.Tools.PersistentWebCall;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenveVia.Common.Tools
{
    public class BrinefenRegistryServiceBase : IBrinefenRegistryServiceBase
    {
        protected readonly string ProductKey;
        protected readonly string ZenveViaKey;
        protected readonly RegistryKey RootKey = Registry.LocalMachine;

        /// <summary>Initializes a new instance of <see cref="BrinefenRegistryServiceBase" />.</summary>
        public BrinefenRegistryServiceBase(string productKey = null, string zenveViaKey = null, RegistryKey registryRootKey = null)
        {
            // On a 64-bit OS the default path names the Wow6432Node branch directly. An explicit
            // zenveViaKey replaces both choices.
            var defaultZenveViaKey = Environment.Is64BitOperatingSystem ? "SOFTWARE\\Wow6432Node\\ZenveVia\\" : "SOFTWARE\\ZenveVia\\";
            ZenveViaKey = zenveViaKey ?? defaultZenveViaKey;
            // The product key sits under the ZenveVia key, named after the main product name,
            // unless a productKey is passed in.
            ProductKey = productKey ?? ZenveViaKey + ProductNameProvider.Instanse.MainName + "\\";

            // A null argument keeps the Registry.LocalMachine default set by the field
            // initializer.
            if (registryRootKey != null) RootKey = registryRootKey;
        }

        /// <summary>
        /// A missing key or value comes back as a failure, not an exception or a null.
        /// </summary>
        public Result<string> TryGetProductValue(string name)
        {
            return GetString(RootKey, ProductKey, name);
        }

        /// <summary>
        /// Creates the product key if it is absent; a write error is logged inside SetString but
        /// not returned, since this method is void.
        /// </summary>
        public void SetProductValue(string name, string value)
        {
            SetString(RootKey, ProductKey, name, value);
        }

        #region computer uuid

        /// <summary>
        /// Stored under ZenveViaKey, not ProductKey, so one value is shared by every product name.
        /// </summary>
        private const string ComputerUuidKey = "computer_uuid";

        public Result<string> GetComputerUuid()
        {
            return GetString(RootKey, ZenveViaKey, ComputerUuidKey);
        }

        public Result SetComputerUuid(string computerUuid)
        {
            return SetString(RootKey, ZenveViaKey, ComputerUuidKey, computerUuid);
        }

        #endregion

        #region uuid

        /// <summary>
        /// Stored under ProductKey, so each product name keeps its own UUID.
        /// </summary>
        private const string UuidKey = "UUID";

        public Result<string> GetUuid()
        {
            return GetString(RootKey, ProductKey, UuidKey);
        }

        public Result SetUuid(string uuid)
        {
            return SetString(RootKey, ProductKey, UuidKey, uuid);
        }

        #endregion

        #region migration_flag

        private const string MigrationFlagKey = "migration_flag";

        /// <summary>
        /// A missing value, a read error or a deserialize exception caught by MapTry is each
        /// compensated to NoMigration, so this always returns success.
        /// </summary>
        public Result<MigrationFlag> GetMigrationFlag()
        {
            return GetString(RootKey, ZenveViaKey, MigrationFlagKey)
                .MapTry(EnumSerializationUtil.Deserialize<MigrationFlag>)
                .Compensate(_ => Result.Success(MigrationFlag.NoMigration));
        }

        /// <summary>
        /// A serialize exception is caught by Result.Try and the Bind is skipped, so nothing is
        /// written in that case.
        /// </summary>
        public Result SetMigrationFlag(MigrationFlag migrationFlag)
        {
            return Result.Try(() => EnumSerializationUtil.Serialize<MigrationFlag>(migrationFlag))
                .Bind(str => SetString(RootKey, ZenveViaKey, MigrationFlagKey, str));
        }
        #endregion

        #region general methods

        /// <summary>
        /// Opens the key read-only. A missing key path and a missing value give the same failure.
        /// Non-string registry values are returned through ToString. Exceptions such as access
        /// errors are logged and turned into a failure carrying the exception message.
        /// </summary>
        protected static Result<string> GetString(RegistryKey rootKey, string keyStr, string name)
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr, false))
                {
                    if (key?.GetValue(name) == null)
                    {
                        Log.Warning("key: {key} or value: {valueName} null", keyStr, name);
                        return Result.Failure<string>("key: " + keyStr + " or value: " + name + " null");
                    }

                    return Result.Success(key.GetValue(name).ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while reading {name} from brinefen registry settings", name);
                return Result.Failure<string>(ex.Message);
            }
        }

        /// <summary>
        /// CreateSubKey opens the path for writing and creates any missing keys. Flush pushes the
        /// change to the registry store before success is reported.
        /// </summary>
        protected static Result SetString(RegistryKey rootKey, string keyStr, string name, string value)
        {
            try
            {
                using (var key = rootKey.CreateSubKey(keyStr, true))
                {
                    // A null value is stored as an empty string, so a later GetString returns ""
                    // rather than a failure.
                    key.SetValue(name, value ?? string.Empty);
                    key.Flush();
                    return Result.Success();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while writing {value} to {name} of brinefen registry settings", value, name);
                return Result.Failure(ex.Message);
            }
        }

        /// <summary>
        /// With allowNoValue true, a missing key or value is a success holding null, so callers can
        /// treat absence as normal. Parsing uses JsonConvert defaults, not _jsonPropertySettings,
        /// and any parse error becomes a failure.
        /// </summary>
        protected static Result<T> GetJson<T>(RegistryKey rootKey, string keyStr, string name, bool allowNoValue) where T : class
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr, false))
                {
                    if (key?.GetValue(name) == null)
                    {
                        if (allowNoValue) return Result.Success((T)null);
                        Log.Warning("key: {key} or value: {valueName} null", keyStr, name);
                        return Result.Failure<T>("key: " + keyStr + " or value: " + name + " null");
                    }

                    return Result.Success(JsonConvert.DeserializeObject<T>(key.GetValue(name).ToString()));
                }
            }
            catch (Exception ex)
            {
                Log.Error(exception: ex, "Error while reading {name} from brinefen registry settings", name);
                return Result.Failure<T>(ex.Message);
            }
        }

        /// <summary>
        /// Serializes with JsonConvert defaults, so a null value is written as the text null rather
        /// than being removed.
        /// </summary>
        protected static Result SetJson(RegistryKey rootKey, string keyStr, string name, object value)
        {
            try
            {
                using (var key = rootKey.CreateSubKey(keyStr, true))
                {
                    key.SetValue(name, JsonConvert.SerializeObject(value));
                    return Result.Success();
                }
            }
            catch (Exception ex)
            {
                Log.Error(exception: ex, "Error while writing {value} to {name} of brinefen registry settings", value, name);
                return Result.Failure(ex.Message);
            }
        }

        /// <summary>
        /// A missing key fails unless allowMissing is set.
        /// </summary>
        protected static Result RemoveValue(RegistryKey rootKey, string keyStr, string valueName, bool allowMissing)
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr, true))
                {
                    if (key == null)
                    {
                        if (allowMissing)
                            return Result.Success();

                        Log.Warning("{key} is missing", keyStr);
                        return Result.Failure("key is missing");
                    }

                    // The second argument makes DeleteValue throw on a missing value when
                    // allowMissing is false; the catch below then returns that as a failure.
                    key.DeleteValue(valueName, !allowMissing);
                    return Result.Success();
                }
            }
            catch (Exception ex)
            {
                Log.Error(exception: ex, "Error while removing value: {valueName} from {key}", valueName, keyStr);
                return Result.Failure(ex.Message);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Compact output that leaves out nulls and default-valued members and writes ISO dates;
        /// every property object builds its serializer from these settings.
        /// </summary>
        private static readonly JsonSerializerSettings
            _jsonPropertySettings = new JsonSerializerSettings
            {
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };

        /// <summary>
        /// Holds the root key, product key and property name captured at creation. Get and Set take
        /// the full value name, so each subclass chooses how names are formed.
        /// </summary>
        private abstract class JsonPropertyBase<T> where T : class
        {
            private readonly JsonSerializer _serializer;
            private readonly RegistryKey _rootKey;
            private readonly string _productKey;
            protected readonly string PropertyName;

            protected JsonPropertyBase(RegistryKey rootKey, string productKey, string propertyName)
            {
                _rootKey = rootKey;
                _productKey = productKey;
                PropertyName = propertyName;
                _serializer = JsonSerializer.Create(_jsonPropertySettings);
            }

            /// <summary>
            /// Reads the raw string and deserializes it with the shared settings; MapTry turns any
            /// exception into a failure.
            /// </summary>
            protected Result<T> Get(string propertyName)
            {
                return GetString(_rootKey, _productKey, propertyName)
                    .MapTry((Func<string, T>)(str =>
                    {
                        using (var stringReader = new System.IO.StringReader(str))
                        {
                            using (JsonTextReader jsonTextReader = new JsonTextReader(stringReader))
                            {
                                T value = _serializer.Deserialize<T>(jsonTextReader);
                                // A stored literal null deserializes to null; throwing here makes
                                // that a failure instead of a success holding null.
                                if (value == null)
                                    throw new JsonSerializationException(); // empty serialization
                                return value;
                            }
                        }
                    }));
            }

            /// <summary>
            /// A null value is mapped to a null string, which removes the registry value and
            /// tolerates its absence; any other value is serialized and written through SetString.
            /// </summary>
            protected Result Set(string propertyName, T value)
            {
                return Result.Success(value)
                    .MapTry((Func<T, string>)(v =>
                    {
                        if (v == null) return null;

                        using (var stringWriter = new System.IO.StringWriter())
                        {
                            _serializer.Serialize(stringWriter, v);
                            return stringWriter.ToString();
                        }
                    }))
                    .Bind(str => str == null
                        ? RemoveValue(_rootKey, _productKey, propertyName, true)
                        : SetString(_rootKey, _productKey, propertyName, str));
            }
        }

        /// <summary>
        /// Each key gets its own registry value named PropertyName + "-" + key; for example,
        /// property "settings" with key "a" is stored as "settings-a" under the product key.
        /// </summary>
        private class JsonKeyedProperty<T> : JsonPropertyBase<T>, IKeyedProperty<T> where T : class
        {
            public JsonKeyedProperty(RegistryKey rootKey, string productKey, string propertyName)
                : base(rootKey, productKey, propertyName)
            {
            }

            /// <summary>
            /// The new modifier hides the base Get(string), which has the same signature, so
            /// callers through this class get the prefixed name.
            /// </summary>
            public new Result<T> Get(string key)
            {
                return base.Get(PropertyName + "-" + key);
            }

            public Result Set(string key, T value)
            {
                return base.Set(PropertyName + "-" + key, value);
            }
        }

        /// <summary>
        /// Uses PropertyName as the registry value name, so each such property maps to exactly one
        /// value.
        /// </summary>
        private class JsonProperty<T> : JsonPropertyBase<T>, IProperty<T> where T : class
        {
            public JsonProperty(RegistryKey rootKey, string productKey, string propertyName)
                : base(rootKey, productKey, propertyName)
            {
            }

            public Result<T> Get()
            {
                return Get(PropertyName);
            }

            public Result Set(T value)
            {
                return Set(PropertyName, value);
            }
        }

        /// <summary>
        /// The property captures the RootKey and ProductKey current when it is created.
        /// </summary>
        protected internal IKeyedProperty<T> CreateKeyedProperty<T>(string name) where T : class
        {
            return new JsonKeyedProperty<T>(RootKey, ProductKey, name);
        }

        protected internal IProperty<T> CreateProperty<T>(string name) where T : class
        {
            return new JsonProperty<T>(RootKey, ProductKey, name);
        }
        #endregion
        #region PersistentWebCall

        private const string PersistedWebCallsKey = "PersistedWebCalls";

        /// <summary>
        /// Persisted web calls live in a subkey of the product key, one value per call.
        /// </summary>
        private string GetPersistedWebCallsKeyPath()
        {
            return ProductKey + "\\" + PersistedWebCallsKey;
        }

        /// <summary>
        /// CreateSubKey creates the subkey if absent, so a first call returns an empty list. Each
        /// value is re-read through GetJson. An entry that fails to read or parse is logged there
        /// and skipped by Tap, so one bad entry does not fail the whole call.
        /// </summary>
        public Result<IEnumerable<WebCall>> GetPersistedWebCalls()
        {
            try
            {
                string keyStr = GetPersistedWebCallsKeyPath();
                using (var key = RootKey.CreateSubKey(keyStr))
                {
                    if(key == null)
                    {
                        return Result.Failure<IEnumerable<WebCall>>("key is null");
                    }
                    List<WebCall> webCalls = new List<WebCall>();
                    foreach (var valueName in key.GetValueNames())
                    {
                        GetJson<WebCall>(RootKey, keyStr, valueName, false)
                            .Tap(webCall => webCalls.Add(webCall));
                    }
                    return Result.Success(webCalls.AsEnumerable());
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while GetPersistedWebCalls");
                return Result.Failure<IEnumerable<WebCall>>(e.Message);
            }
        }

        /// <summary>
        /// The value name is the string form of webCall.Key, so persisting another call with the
        /// same key overwrites the earlier entry.
        /// </summary>
        public Result PersistWebCall(WebCall webCall)
        {
            return SetJson(RootKey, GetPersistedWebCallsKeyPath(), webCall.Key.ToString(), webCall);
        }

        public Result RemoveWebCall(WebCall webCall)
        {
            // allowMissing is false, so removing a call that is not stored, or whose subkey does
            // not exist, returns a failure.
            return RemoveValue(RootKey, GetPersistedWebCallsKeyPath(), webCall.Key.ToString(), false);
        }
        #endregion
    }
}
