// Stand-in for the app's backend (placeholder until the server is written).
var app = WebApplication.CreateBuilder(args).Build();
app.Run();
