using AbLog.Commons.Interfaces;
using System;
using System.Text.Json;

namespace RouterGuard.Helper
{
    /// <summary>
    /// Turns a data.lua JSON answer into the given response type; null when it does not fit.
    /// </summary>
    public static class ResponseHelper
    {
        public static object? ProcessResponse(IAbLog log, string response, Type type)
        {
            try
            {
                return JsonSerializer.Deserialize(response, type);
            }
            catch (JsonException je)
            {
                log?.Error($"Error while deserializing {type.Name}", je);
                LogHelper.LogInvalidData(log, response, je.Path);
            }
            catch (Exception e)
            {
                log?.Error($"Error while processing {type.Name}", e);
            }

            return null;
        }
    }
}
