// Stand-in for the club's backend: starts the API on http://127.0.0.1:5080 (or --urls) and https://127.0.0.1:5443 (or --HttpsUrl); settings in README.
ClubApi.ClubApiHost.Build(args).Run();
