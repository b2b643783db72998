// Stand-in for the application server: hosts JalviNorService on the port given as the argument
// until the process is ended or its standard input closes.
using System;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = JalviNorService.Start(int.Parse(args[0]));
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Console.In.ReadToEnd();
            host.Close();
        }
    }
}
