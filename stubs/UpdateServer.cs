// Stand-in for the maker's update server (softwares.vendor.example), which cannot be had here.
// It answers GET /update.php?ID=N with [VERSION]v[/VERSION] for each N=v pair given on the
// command line, and with an empty reply for an ID it was not given, as ClassUpdate reads it.
// Start: dotnet run stubs/UpdateServer.cs -- 8=2.0.0.0   (port 80: as administrator or root)
using System.Net;
using System.Text;

var versions = new Dictionary<string, string>();
foreach (string arg in args)
{
    string[] paire = arg.Split('=', 2);
    if (paire.Length == 2)
        versions[paire[0]] = paire[1];
}

using var listener = new HttpListener();
listener.Prefixes.Add("http://+:80/");
listener.Start();
Console.WriteLine("UpdateServer : écoute sur le port 80.");

while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    string reponse = "";
    if (context.Request.HttpMethod == "GET" && context.Request.Url?.AbsolutePath == "/update.php"
        && versions.TryGetValue(context.Request.QueryString["ID"] ?? "", out string? version))
        reponse = "[VERSION]" + version + "[/VERSION]";

    byte[] donnees = Encoding.UTF8.GetBytes(reponse);
    context.Response.ContentType = "text/plain; charset=utf-8";
    context.Response.ContentLength64 = donnees.Length;
    await context.Response.OutputStream.WriteAsync(donnees);
    context.Response.Close();
}
