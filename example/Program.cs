/*
 * Prints the network checks, then the pairing state around a code request and the device name.
 */
using Talsaro.API;
using Talsaro.Network;

Console.WriteLine($"Network available: {NetworkUtils.IsNetworkAvailable()}");
Console.WriteLine($"IP address: {NetworkUtils.GetIpAddress()}");
Console.WriteLine($"Internet available: {await NetworkUtils.IsInternetAvailable()}");
Console.WriteLine($"Pairing status: {await APIUtils.GetProvisioningStatus()}");
Console.WriteLine($"Pairing code: {await APIUtils.GetProvisionCode()}");
// Repeated after the code request, so it can show any change that request caused.
Console.WriteLine($"Pairing status: {await APIUtils.GetProvisioningStatus()}");
Console.WriteLine($"Device name: {await APIUtils.GetPlatformDeviceName()}");
