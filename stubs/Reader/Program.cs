// Stand-in for the RFID reader device: it is not part of the library.
// dotnet run --project stubs/Reader -- --mode P --address 1 --tcp 6000 [--serial PATH]
//     [--epc HEX]... [--iso6b HEX]... [--card HEX]...
using System;
using System.Collections.Generic;
using System.Threading;

namespace SOLRINIX.Stubs
{
    class Program
    {
        static int Main(string[] args)
        {
            char mode = 'P';
            int address = 1, port = -1;
            string serial = null;
            List<byte[]> epcs = new List<byte[]>(), iso6bs = new List<byte[]>(), cards = new List<byte[]>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--mode": mode = value[0]; break;
                    case "--address": address = int.Parse(value); break;
                    case "--tcp": port = int.Parse(value); break;
                    case "--serial": serial = value; break;
                    case "--epc": epcs.Add(Convert.FromHexString(value)); break;
                    case "--iso6b": iso6bs.Add(Convert.FromHexString(value)); break;
                    case "--card": cards.Add(Convert.FromHexString(value)); break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            ReaderStandIn reader = new ReaderStandIn(mode, address, epcs, iso6bs, cards);
            if (serial != null)
            {
                reader.ServeSerial(serial);
                Console.WriteLine("reader stand-in, mode {0}, address {1}, on {2}", mode, address, serial);
            }
            else if (port >= 0)
                Console.WriteLine("reader stand-in, mode {0}, address {1}, on 127.0.0.1:{2}", mode, address, reader.ListenTcp(port));
            else
            {
                Console.Error.WriteLine("give --tcp PORT or --serial PATH");
                return 2;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
