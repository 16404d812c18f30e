// Stand-in for the device's local provisioning service, which is not part of this project: it serves on
// http://localhost:3030 the three endpoints that APIUtils calls. The platform pairs the device when a person
// enters the code there; here, a name typed on this console while the status is requested does it.
string status = "none";
string? name = null;

WebApplication app = WebApplication.CreateBuilder(args).Build();
app.MapGet("/code", () =>
{
    if (status == "none") status = "requested";
    return new { code = Random.Shared.Next(1000000).ToString("D6"), uuid = Guid.NewGuid().ToString() };
});
app.MapGet("/status", () => Results.Json(status));
app.MapGet("/name", () => name == null ? Results.NotFound() : Results.Json(new { name }));

_ = Task.Run(() =>
{
    for (string? line; (line = Console.ReadLine()) != null;)
    {
        if (status == "requested" && line.Trim() != "")
        {
            name = line.Trim();
            status = "done";
            Console.WriteLine($"Paired as {name}");
        }
    }
});
app.Run("http://localhost:3030");
