namespace Talbetra.Flash.Common.Serializer {
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Talbetra.Flash.Common.Logger;

    using Nancy;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Nancy serializer backed by the Json.Net library.
    /// </summary>
    public class JsonNetSerializer : ISerializer
    {
        /// <summary>
        /// Json media-range.
        /// </summary>
        public const string JsonContentType = "application/json";

        private static readonly DefaultLogger Log = DefaultLogger.Instance;

        private static readonly string LogPrefix = "JsonNetSerializer";

        private readonly JsonSerializer _serializer;

        /// <summary>
        /// Json.Net serializer settings
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;

        private readonly object _syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonNetSerializer"/> 
        /// using default formatting setting
        /// </summary>
        public JsonNetSerializer()
            : this(DefaultValueHandling.Include)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonNetSerializer"/> 
        /// using specified formatting setting
        /// </summary>
        public JsonNetSerializer(DefaultValueHandling valueHandling)
        {
            _serializerSettings = new JsonSerializerSettings()
                                  {
                                      Formatting = Formatting.Indented, 
                                      DefaultValueHandling = valueHandling, 
                                      ContractResolver =
                                          new DefaultContractResolver()
                                          {
                                              NamingStrategy =
                                                  new CamelCaseNamingStrategy
                                                  {
                                                      ProcessDictionaryKeys = false
                                                  }
                                          }
                                  };
            _serializer = JsonSerializer.Create(_serializerSettings);
        }

        /// <summary>
        /// Gets the list of extensions that the serializer can handle.
        /// </summary>
        /// <value>An <see cref="IEnumerable{T}"/> of extensions if any are available, otherwise an empty enumerable.</value>
        public IEnumerable<string> Extensions
        {
            get
            {
                return new string[0];
            }
        }

        private Formatting DefaultFormatting
        {
            get
            {
                return this._serializerSettings.Formatting;
            }

            set
            {
                this._serializerSettings.Formatting = value;
            }
        }

        private DefaultValueHandling DefaultValueHandling
        {
            get
            {
                return this._serializerSettings.DefaultValueHandling;
            }

            set
            {
                this._serializerSettings.DefaultValueHandling = value;
            }
        }

        /// <summary>
        /// Determines whether the serializer can handle the given content type.
        /// </summary>
        /// <param name="contentType">Content type to check.</param>
        /// <returns><see langword="true"/> if supported, <see langword="false"/> if not.</returns>
        public bool CanSerialize(string contentType)
        {
            return contentType == JsonContentType;
        }

        /// <summary>
        /// Serializes the given model using the specified content type.
        /// </summary>
        /// <typeparam name="TModel">Type of model</typeparam>
        /// <param name="contentType">Content type to serialize into.</param>
        /// <param name="model">Model instance to serialize.</param>
        /// <param name="outputStream">Stream to serialize to.</param>
        public void Serialize<TModel>(string contentType, TModel model, Stream outputStream)
        {
            lock (this._syncRoot)
            {
                try
                {
                    using (var jsonTextWriter = new JsonTextWriter(new StreamWriter(outputStream)))
                    {
                        _serializer.Serialize(jsonTextWriter, model);
                        jsonTextWriter.Flush();
                    }
                }
                catch (Exception e)
                {
                    Log.WarnPrefix(LogPrefix, e.Message);
                }
            }
        }


        public string CompactSerialize<TModel>(TModel model)
        {
            lock (this._syncRoot)
            {
                DefaultValueHandling prevDv = this.DefaultValueHandling;
                this.DefaultValueHandling = DefaultValueHandling.Ignore;
                Formatting prevFQ = this.DefaultFormatting;
                this.DefaultFormatting = Formatting.None;
                try
                {
                    return JsonConvert.SerializeObject(model, _serializerSettings);
                }
                finally
                {
                    this.DefaultValueHandling = prevDv;
                    this.DefaultFormatting = prevFQ;
                }
            }
        }


        public TModel Deserialize<TModel>(string model)
        {
            lock (this._syncRoot)
            {
                return JsonConvert.DeserializeObject<TModel>(model, this._serializerSettings);
            }
        }

        /// <summary>
        /// Serializes the given model.
        /// </summary>
        /// <param name="model">Model instance to serialize.</param>
        /// <returns>stringified json object.</returns>
        public string Serialize<TModel>(TModel model)
        {
            lock (this._syncRoot)
            {
                return JsonConvert.SerializeObject(model, this._serializerSettings);
            }
        }

        /// <summary>
        /// Serializes the given model.
        /// </summary>
        /// <param name="model">Model instance to serialize.</param>
        /// <param name="defaultValueHandling">Determines how default value properties are serialized.</param>
        /// <returns>stringified json object.</returns>
        public string Serialize<TModel>(TModel model, DefaultValueHandling defaultValueHandling)
        {
            lock (this._syncRoot)
            {
                var prev = this.DefaultValueHandling;
                this.DefaultValueHandling = defaultValueHandling;
                try
                {
                    return JsonConvert.SerializeObject(model, this._serializerSettings);
                }
                finally
                {
                    this.DefaultValueHandling = prev;
                }
            }
        }

        /// <summary>
        /// Wraps a .NET object into a <see cref="JToken"/> that then may be converted into 
        /// a Json OM.
        /// </summary>
        public JToken FromObject<TModel>(TModel model)
        {
            lock (this._syncRoot)
            {
                return JToken.FromObject(model, _serializer);
            }
        }

        public void SetDateTimeFormat(string format)
        {
            lock (this._syncRoot)
            {
                this._serializerSettings.DateFormatString = format;
            }
        }
    }
}
