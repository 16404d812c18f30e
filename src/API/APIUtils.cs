/*
 * Fetches a provisioning code, the provisioning status and the device name from a local HTTP
 * service on port 3030. Each method opens its own HttpClient and makes one GET. On any failure it
 * writes the message to the console and returns a fallback value instead of throwing, so callers
 * must check for an empty string or a non-Done status. The methods share no state and can be
 * called in any order.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Talsaro.API;

public static class APIUtils
{

    /// <summary>
    /// None has two meanings: a successful reply that names no known status, or a request that
    /// threw. Failed comes only from a non-success HTTP status.
    /// </summary>
    public enum ProvisioningStatus {
        None,
        Requested,
        Done,
        Failed
    }

    /// <summary>
    /// Maps the JSON object returned by /code. Only code is read here, and uuid is left to other
    /// callers.
    /// </summary>
    public class ProvisioningCode
    {
        [JsonPropertyName("code")]
        public string? code { get; set; }
        [JsonPropertyName("uuid")]
        public string? uuid { get; set; }
    }

    /// <summary>
    /// Maps the /name response body, which is an object with one name property.
    /// </summary>
    private class DeviceName
    {
        [JsonPropertyName("name")]
        public string? name { get; set; }
    }

    public static async Task<string> GetProvisionCode()
    {
        try
        {
            using HttpClient httpClient = new ();
            using HttpResponseMessage response = await httpClient.GetAsync("http://localhost:3030/code");
            if (response.IsSuccessStatusCode)
            {
                string responseBody = await response.Content.ReadAsStringAsync();
                ProvisioningCode? code = JsonSerializer.Deserialize<ProvisioningCode>(responseBody);
                // Deserialize yields null for a JSON null body, and a missing "code" property
                // leaves code null. Both cases are thrown into the catch below and end as "".
                if (code == null || code.code == null)
                {
                    throw new
                    Exception("Failed to deserialize code");
                }
                return code.code;
            }
            else
            {
                throw new Exception($"Failed to get code :: {response.StatusCode}");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            // An empty string is the only failure signal, so callers cannot tell an HTTP error
            // from a malformed body.
            return "";
        }
    }

    public static async Task<ProvisioningStatus> GetProvisioningStatus()
    {
        try
        {
            using HttpClient httpClient = new ();
            using HttpResponseMessage response = await httpClient.GetAsync("http://localhost:3030/status");
            // The body is read before the status check, so a read error also falls into the catch
            // and gives None.
            string responseBody = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                // API returns a string, not an object json
                if (responseBody.Contains("requested"))
                {
                    // Because "requested" is tested first, a body that contains both words yields
                    // Requested.
                    return ProvisioningStatus.Requested;
                }
                else if (responseBody.Contains("done"))
                {
                    return ProvisioningStatus.Done;
                }
                else
                {
                    return ProvisioningStatus.None;
                }
            }
            // A 4xx or 5xx reply lands here, whatever its body says.
            return ProvisioningStatus.Failed;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            // If the service is not listening, the request throws and the result is None, not
            // Failed.
            return ProvisioningStatus.None;
        }
    }

    public static async Task<string> GetPlatformDeviceName()
    {
        try
        {
            using HttpClient httpClient = new ();
            using HttpResponseMessage response = await httpClient.GetAsync("http://localhost:3030/name");
            if (response.IsSuccessStatusCode)
            {
                string responseBody = await response.Content.ReadAsStringAsync();
                DeviceName? name = JsonSerializer.Deserialize<DeviceName>(responseBody);
                if (name == null || name.name == null)
                {
                    throw new
                    Exception("Failed to deserialize device name");
                }
                return name.name;
            }
            else
            {
                throw new Exception($"Failed to get device name :: {response.StatusCode}");
            }
        }
        catch (Exception ex)
        {
            // Deserialization and HTTP failures are only logged, and the caller gets "".
            Console.WriteLine(ex.Message);
            return "";
        }
    }

}
