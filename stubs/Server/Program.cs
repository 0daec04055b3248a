// Stand-in server (not the real services): answers what the app calls, computed
// from the request and data.json. Start: dotnet run --project stubs/Server
using GalraTia.Server;

StandInServer.Build("http://127.0.0.1:11434").Run();
