using RouterGuard.Helper;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP
{
    /// <summary>
    /// Reads either a single JSON object or an array into T; writing is not supported.
    /// </summary>
    class SingleObjectOrArrayJsonConverter<T> : JsonConverter<T>
    {

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // This is a bit of a hack but Peek is problematic. So I hard code the types I want
            var type = reader.SkipComments().TokenType;
            switch (type)
            {
                case JsonTokenType.StartObject:
                    return JsonSerializer.Deserialize<T>(ref reader, options);
                case JsonTokenType.StartArray:
                    // try to infer the type of an item in the resulting IEnumerable<>
                    // this also works for arrays as Type.GetElementType() is used in the lookup
                    var itemType = typeof(T).GetElementType() ?? typeof(T).GetGenericArguments()[0];

                    // Create the List<itemType> to fill; an array type is read as it is
                    var resultType = typeof(T).IsArray ? typeof(T) : typeof(List<>).MakeGenericType(new[] { itemType });

                    // populate the created list
                    return (T)JsonSerializer.Deserialize(ref reader, resultType, options);
                
                default:
                    throw new InvalidOperationException($"Unexpected token type {reader.TokenType}");
            }
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }
    }
}
