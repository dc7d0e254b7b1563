// Does what the Delphi MIDAS client does through COM: mono Cliente.exe HOST PORT USER PASSWORD
using System;
using KNmTaralBD;

namespace Cliente
{
    public static class Programa
    {
        public static int Main(string[] args)
        {
            KNmTaral servidor = new KNmTaral();
            servidor.Set_Appserver(args[0], args[1]);
            object datosSalida;
            string error;
            // A return of 1 means the login failed, with the reason in error. Lost connections and
            // timeouts also arrive this way, not as exceptions.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error) == 1)
            {
                Console.WriteLine(error);
                servidor.Dispose();
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            servidor.Dispose();
            return 0;
        }
    }
}
