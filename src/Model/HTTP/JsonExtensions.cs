/*
 * Advances a JSON reader past comment tokens so that the next token can be inspected.
 */
using System.Text.Json;

namespace RouterGuard.Model.HTTP
{
    public static class JsonExtensions
    {
        public static Utf8JsonReader SkipComments(this Utf8JsonReader reader)
        {
            // skip comment tokens
            while (reader.TokenType == JsonTokenType.Comment && reader.Read()) ;
            // Only this returned copy is advanced, because the struct reader was passed in by
            // value.
            return reader;
        }
    }
}
