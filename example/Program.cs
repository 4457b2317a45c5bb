// Example host: does a COM host's part, as a page's script does. It creates a control by its
// ProgId and calls its members by name.
// dotnet run --project example -- PROGID HOST-OR-COM PORT-OR-BAUD METHOD [ARGS...]
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using SOLRINIX.Device;

namespace SOLRINIX.Example
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: PROGID HOST-OR-COM PORT-OR-BAUD METHOD [ARGS...]");
                return 2;
            }
            Type type = typeof(LantaVex).Assembly.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == args[0]);
            if (type == null)
            {
                Console.Error.WriteLine("no control has the ProgId " + args[0]);
                return 1;
            }
            LantaVex control = (LantaVex)Activator.CreateInstance(type);
            control.StatusConnected += (s, e) => Console.WriteLine("StatusConnected: " + e.Connected);
            control.RxRspParsed += (s, e) => Console.WriteLine("RxRspParsed: code {0:X2} type {1:X2} data {2}",
                e.Protocol.Code, e.Protocol.Type, Convert.ToHexString(e.Protocol.Payload));
            MethodInfo connect = Find(type, "Connect", 2), method = Find(type, args[3], args.Length - 4);
            if (method == null)
            {
                Console.Error.WriteLine("{0} has no method {1} taking {2} argument(s)", args[0], args[3], args.Length - 4);
                return 1;
            }
            if (!(bool)Call(control, connect, args.Skip(1).Take(2).ToArray()))
            {
                Console.Error.WriteLine("could not connect to {0} {1}", args[1], args[2]);
                return 1;
            }
            object result = Call(control, method, args.Skip(4).ToArray());
            Console.WriteLine("{0} returned {1}{2}", args[3], result, result is int code ? " (" + control.GetReturnCode(code) + ")" : "");
            Console.WriteLine("RecvString: " + control.RecvString);
            control.DisConnect();
            return 0;
        }

        /// <summary>
        /// The public method of that name taking that many arguments besides its ref parameters.
        /// </summary>
        static MethodInfo Find(Type type, string name, int count)
        {
            return type.GetMethods().FirstOrDefault(m => m.Name == name
                && m.GetParameters().Count(p => !p.ParameterType.IsByRef) == count);
        }

        /// <summary>
        /// Calls the method with the texts turned into its parameters: numbers in decimal, byte
        /// arrays in hex, strings as given. Ref parameters start empty and are printed after.
        /// </summary>
        static object Call(object control, MethodInfo method, string[] texts)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            int next = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type.IsByRef)
                {
                    type = type.GetElementType();
                    values[i] = type == typeof(byte[]) ? new byte[0] : type == typeof(string) ? "" : Activator.CreateInstance(type);
                }
                else if (type == typeof(byte[]))
                    values[i] = ByteBuilder.HexStringToByteArray(texts[next++]);
                else
                    values[i] = Convert.ChangeType(texts[next++], type);
            }
            object result = method.Invoke(control, values);
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType.IsByRef)
                    Console.WriteLine("{0} = {1}", parameters[i].Name, values[i] is byte[] bytes ? Convert.ToHexString(bytes) : values[i]);
            }
            return result;
        }
    }
}
