// Stand-in for the college's web services. Usage: Server --urls http://127.0.0.1:5080
CALVIRIX.Server.ServerApp.Build(args).Run();
