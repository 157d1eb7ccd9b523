// Runs the mobile-backend stand-in: url from --urls, else NEWSEXCHANGE_BACKEND_URL, else http://127.0.0.1:5080.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

var url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"]
    ?? Environment.GetEnvironmentVariable("NEWSEXCHANGE_BACKEND_URL") ?? "http://127.0.0.1:5080";
Backend.BackendServer.Create(url).Run();
