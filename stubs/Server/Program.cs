// Stand-in for the settings service and the TK2 backends, run by hand:
//     dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// prints its address and the seeded users, and runs until Ctrl+C.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Server
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var urls = Array.IndexOf(args, "--urls");
            await using var server = await StubServer.StartAsync(urls >= 0 ? new Uri(args[urls + 1]).Port : 5080);
            Console.WriteLine($"Stub server on {server.BaseUrl} (SETTINGS_HOST_URL={server.BaseUrl})");
            foreach (var m in server.State.Seed.Municipalities)
            {
                foreach (var user in m.Users)
                {
                    var person = m.Persons.First(p => p.Id == user.PersonId);
                    Console.WriteLine($"{m.Name} (TK2 {m.Tk2BackendVersion}): {person.FullName}, CPR {user.CprNumber}, password {user.Password}, activation code {user.ActivationCode}");
                }
            }
            await server.WaitForShutdownAsync();
        }
    }
}
