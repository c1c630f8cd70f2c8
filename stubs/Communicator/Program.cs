// Stand-in for the dialer device, started by hand:
//   dotnet run --project stubs/Communicator -- PORT [--pin 222222] [--adc N=VALUE ...]
using System;
using System.Threading;

namespace Communicator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Communicator PORT [--pin 222222] [--adc N=VALUE ...]");
                return 2;
            }
            string pin = "222222";
            for (int i = 1; i + 1 < args.Length; i += 2)
                if (args[i] == "--pin")
                    pin = args[i + 1];
            Comunicatore dispositivo = new Comunicatore(args[0], pin);
            for (int i = 1; i + 1 < args.Length; i += 2)
                if (args[i] == "--adc")
                {
                    string[] nv = args[i + 1].Split('=');
                    dispositivo.Adc[int.Parse(nv[0])] = ushort.Parse(nv[1]);
                }
            Console.WriteLine("Communicator on " + args[0] + ", PIN " + pin);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
