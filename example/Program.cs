// Loads a connection profile, creates the wrapper, logs in to the index server and prints what came back.
// Usage: Example.exe [profile.xml] [password]   (a password given here replaces the profile's)
using System;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;

class Program
{
    static int Main(string[] args)
    {
        ELOIXConfig config = ELOIXConfig.FromFile(args.Length > 0 ? args[0] : "profile.xml");
        if (args.Length > 1) config.Password = args[1];
        using (ELOIXWrapper wrapper = config.CreateWrapper())
        {
            try
            {
                wrapper.Login();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Login failed: " + ex.Message);
                return 1;
            }
            Console.WriteLine("Archive: " + wrapper.GetArcName());
            Console.WriteLine("User: " + wrapper.ActiveUserName + " (id " + wrapper.ActiveUserId + ")");
        }
        return 0;
    }
}
