// Stand-in for the farm co-operative's extranet back end: start command (`dotnet run --project stubs/Server`).
ZendaRix.Server.Backend.Create(args).Run();
