// Stand-in for the Zensano backend and the outside services the resident app calls: the entry point.
// Run: dotnet run --project stubs/ZensanoApi -- --urls http://127.0.0.1:5080
ZensanoApi.Server.Build(args).Run();
